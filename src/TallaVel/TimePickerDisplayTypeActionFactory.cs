/*
 * Picks the object that carries out a TimePicker's behaviour for its chosen display type, with one
 * class for each of the four display types.
 */
namespace TallaVel {
  internal class TimePickerDisplayTypeActionFactory {
    public static TimePickerDisplayTypeActionBase CreateInstance(TimePicker timePicker) {
      switch (timePicker.DisplayType) {
        case TimePickerDisplayType.MultipleTextBox:
          return new MultipleTextBoxTimePicker(timePicker);
        case TimePickerDisplayType.SingleTextBox:
          return new SingleTextBoxTimePicker(timePicker);
        case TimePickerDisplayType.MultipleDropDownList:
          return new MultipleDropDownTimePicker(timePicker);
        case TimePickerDisplayType.SingleDropDownList:
          return new SingleDropDownTimePicker(timePicker);
        default:
          // Any value outside the four listed cases, such as an undefined enum value cast in,
          // returns null.
          return null;
      }
    }
  }
}
