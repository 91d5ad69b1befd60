/*
 * Coolite.TimePicker: the browser side of TallaVel.TimePicker (TallaVel.Scripts.timepicker.js).
 * TimePicker.cs writes: new Coolite.TimePicker({clientID, ..., events:{selectionChanged:"fnName"}}).applyTo({input} or {hourInput, minuteInput, secondInput, designatorInput});
 * needs Datejs (Date.parseExact, Date.CultureInfo) and its TimeSpan. Delivered inline too: no line comments, every statement ends with a semicolon.
 */
Coolite.TimePicker = function (config) {
    this.timeFormat = "h:mm tt";
    this.events = {};
    for (var key in config) {
        this[key] = config[key];
    }
};

Coolite.TimePicker.prototype.applyTo = function (inputs) {
    var me = this;
    var changed = function () {
        var handler = window[me.events.selectionChanged];
        if (handler) {
            handler(me, me.getSelectedTime());
        }
    };
    this.inputs = {};
    for (var key in inputs) {
        this.inputs[key] = document.getElementById(inputs[key]);
        this.inputs[key].addEventListener("change", changed, false);
    }
    return this;
};

/* the time shown in the inputs as a TimeSpan, null when it is the null text or not a time */
Coolite.TimePicker.prototype.getSelectedTime = function () {
    var i = this.inputs;
    if (i.input) {
        var date = Date.parseExact(i.input.value, this.timeFormat);
        return date ? new TimeSpan(0, date.getHours(), date.getMinutes(), date.getSeconds()) : null;
    }
    var hour = i.hourInput ? parseInt(i.hourInput.value, 10) : 0;
    var minute = i.minuteInput ? parseInt(i.minuteInput.value, 10) : 0;
    var second = i.secondInput ? parseInt(i.secondInput.value, 10) : 0;
    if (isNaN(hour) || isNaN(minute) || isNaN(second)) {
        return null;
    }
    if (i.designatorInput) {
        hour = hour % 12 + (i.designatorInput.value == Date.CultureInfo.pmDesignator ? 12 : 0);
    }
    return new TimeSpan(0, hour, minute, second);
};
