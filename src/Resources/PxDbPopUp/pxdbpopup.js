/* TallaVel.Scripts.pxdbpopup.js: the popup of PxDbPopUp. Asks the page for the rows
   (Hook_To_PxDbPopUp_HttpHandler), shows them a page at a time in px_modal01_<id>
   and writes the value of the row picked into the input named by OutKomponentName. */
var PxDbPopUp = { data: {}, path: {}, page: {} };

function LoadDataFSCS(id, pagePath, filter) {
    $.ajax({
        url: pagePath,
        data: { Hook_To_PxDbPopUp_HttpHandler: id, LoadData: 1, FilterValue: filter },
        dataType: 'text',
        cache: false,
        success: function (text) {
            if (text === '0') { alert('PxDbPopUp: the data could not be loaded.'); return; }
            var d = eval('(' + text + ')');
            PxDbPopUp.data[id] = d;
            PxDbPopUp.path[id] = pagePath;
            PxDbPopUp.page[id] = 0;
            PxDbPopUpShow(id);
            Popup.show('px_modal01_' + id, d.Top, d.Left);
        }
    });
}

function PxDbPopUpShow(id) {
    var d = PxDbPopUp.data[id], page = PxDbPopUp.page[id];
    var pages = Math.max(1, Math.ceil(d.R.length / d.PageSize));
    var box = $('#px_modal01_' + id).empty();
    var head = $('<div/>').css({ background: d.BackColor, color: '#fff', fontWeight: 'bold', padding: '3px' }).text(d.Caption).appendTo(box);
    $('<a href="javascript:void(0)"/>').css({ 'float': 'right', color: '#fff', textDecoration: 'none' }).text('x')
        .click(function () { Popup.hide('px_modal01_' + id); }).prependTo(head);
    if (d.L) {
        var sel = $('<select/>').change(function () { LoadDataFSCS(id, PxDbPopUp.path[id], this.value); });
        $.each(d.L, function (i, l) {
            $('<option/>').val(l.D[0]).text(l.D[1]).attr('selected', l.D[0] == d.ValueSelField).appendTo(sel);
        });
        $('<div/>').text(d.CaptSelField + ' ').append(sel).appendTo(box);
    }
    var table = $('<table class="pxdbpopup" style="width:100%;border-collapse:collapse;text-align:left"/>').appendTo(box);
    var tr = $('<tr/>').appendTo(table);
    $.each(d.CaptTable, function (i, c) { $('<th style="border-bottom:1px solid #888"/>').text(c).appendTo(tr); });
    $.each(d.R.slice(page * d.PageSize, (page + 1) * d.PageSize), function (i, r) {
        var row = $('<tr style="cursor:pointer"/>').click(function () { PxDbPopUpPick(id, r); }).appendTo(table);
        row.hover(function () { row.css('background', '#dbe4f4'); }, function () { row.css('background', ''); });
        $.each(r.D, function (j, v) { $('<td/>').text(v).appendTo(row); });
    });
    var pager = $('<div/>').appendTo(box);
    $('<a href="javascript:void(0)"/>').text('<').click(function () { PxDbPopUpPage(id, -1); }).appendTo(pager);
    $('<span/>').text(' ' + (page + 1) + '/' + pages + ' ').appendTo(pager);
    $('<a href="javascript:void(0)"/>').text('>').click(function () { PxDbPopUpPage(id, 1); }).appendTo(pager);
}

function PxDbPopUpPage(id, step) {
    var d = PxDbPopUp.data[id], page = PxDbPopUp.page[id] + step;
    if (page < 0 || page * d.PageSize >= d.R.length) return;
    PxDbPopUp.page[id] = page;
    PxDbPopUpShow(id);
}

function PxDbPopUpPick(id, r) {
    var d = PxDbPopUp.data[id];
    var input = document.getElementById(d.OutKompoName) || document.getElementsByName(d.OutKompoName)[0];
    if (input) input.value = r.D[d.OutIdFieldName < 0 ? 0 : d.OutIdFieldName];
    Popup.hide('px_modal01_' + id);
}
