/* The calendar of TallaVel.JSDatePicker: a month grid under the trigger; a day clicked is written
   into the box in the control's .NET date format (read and written with Datejs). */
var TallaVel = window.TallaVel || {};
TallaVel.JSDatePicker = {
  popup: null,
  hooked: false,

  /* cfg: input (id of the posted input), label (id of the label showing the date, or null),
     format (the date format), postBack (function run after a pick when AutoPostBack, or null) */
  open: function (trigger, cfg) {
    var self = TallaVel.JSDatePicker;
    var input = document.getElementById(cfg.input);
    var date = (input.value && Date.parseExact(input.value, cfg.format)) || Date.today();
    self.close();
    var div = document.createElement("div");
    div.className = "jsdp-calendar";
    div.style.cssText = "position:absolute;z-index:10000;background:#fff;border:1px solid #888;padding:4px;font:12px sans-serif";
    var r = trigger.getBoundingClientRect();
    div.style.left = (r.left + window.pageXOffset) + "px";
    div.style.top = (r.bottom + window.pageYOffset + 2) + "px";
    document.body.appendChild(div);
    self.popup = { div: div, cfg: cfg, selected: date };
    self.show(new Date(date.getFullYear(), date.getMonth(), 1));
    if (!self.hooked && document.addEventListener) {
      self.hooked = true;
      document.addEventListener("mousedown", function (e) {
        if (self.popup && !self.popup.div.contains(e.target)) self.close();
      }, false);
    }
    return false;
  },

  show: function (month) {
    var self = TallaVel.JSDatePicker, p = self.popup, ci = Date.CultureInfo;
    var h = ["<table class='jsdp-month' cellspacing='0' cellpadding='2'><tr>",
      "<td><a href='#' class='jsdp-prev'>&lt;</a></td>",
      "<td colspan='5' class='jsdp-title' style='text-align:center'>", ci.monthNames[month.getMonth()], " ", month.getFullYear(), "</td>",
      "<td><a href='#' class='jsdp-next'>&gt;</a></td></tr><tr>"];
    for (var i = 0; i < 7; i++) h.push("<th>", ci.shortestDayNames[(i + ci.firstDayOfWeek) % 7], "</th>");
    h.push("</tr>");
    var day = new Date(month.getFullYear(), month.getMonth(), 1);
    day.setDate(1 - (day.getDay() - ci.firstDayOfWeek + 7) % 7);
    for (var w = 0; w < 6; w++) {
      h.push("<tr>");
      for (var d = 0; d < 7; d++) {
        var style = day.getMonth() == month.getMonth() ? "" : "color:#aaa;";
        if (day.getTime() == p.selected.clone().clearTime().getTime()) style += "font-weight:bold;";
        h.push("<td><a href='#' class='jsdp-day' style='text-decoration:none;", style, "' data-date='",
          day.getFullYear(), "-", day.getMonth() + 1, "-", day.getDate(), "'>", day.getDate(), "</a></td>");
        day.setDate(day.getDate() + 1);
      }
      h.push("</tr>");
    }
    h.push("</table>");
    p.div.innerHTML = h.join("");
    p.div.onclick = function (e) {
      var a = e.target;
      if (a.tagName != "A") return false;
      if (a.className == "jsdp-prev") self.show(month.clone().addMonths(-1));
      else if (a.className == "jsdp-next") self.show(month.clone().addMonths(1));
      else {
        var parts = a.getAttribute("data-date").split("-");
        self.pick(new Date(parts[0], parts[1] - 1, parts[2]));
      }
      return false;
    };
  },

  pick: function (date) {
    var self = TallaVel.JSDatePicker, cfg = self.popup.cfg;
    var text = date.toString(cfg.format);
    document.getElementById(cfg.input).value = text;
    if (cfg.label) {
      var label = document.getElementById(cfg.label);
      label.innerHTML = "";
      label.appendChild(document.createTextNode(text));
    }
    self.close();
    if (cfg.postBack) cfg.postBack();
  },

  close: function () {
    var self = TallaVel.JSDatePicker;
    if (self.popup) {
      self.popup.div.parentNode.removeChild(self.popup.div);
      self.popup = null;
    }
  }
};
