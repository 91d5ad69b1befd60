/* TallaVel.Scripts.popup.js: shows an element as a window at a place of the view port and hides it again. */
var Popup = {
    show: function (id, top, left) {
        var el = document.getElementById(id);
        el.style.position = 'fixed';
        el.style.top = top + 'px';
        el.style.left = left + 'px';
        el.style.zIndex = 1000;
        el.style.overflow = 'auto';
        el.style.background = '#fff';
        el.style.display = 'block';
    },
    hide: function (id) {
        document.getElementById(id).style.display = 'none';
    }
};
