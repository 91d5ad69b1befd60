/* Coolite: the global namespace of the TimePicker script (TallaVel.Scripts.coolite.js) */
var Coolite = window.Coolite || {};
