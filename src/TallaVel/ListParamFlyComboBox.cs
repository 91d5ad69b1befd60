namespace TallaVel
{
	/// <summary>
	/// ListParamFlyComboBox. Список структур с параметрами, 
	/// передаваемыми в компонент - мастер заполнения
	/// </summary>
	public class ListParamFlyComboBox
	{
		#region Конструктор, Деструктор

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ListParamFlyComboBox()
		{
			aKey = new System.Collections.Generic.List<ParamFlyComboBox>();
		}

		#endregion Конструктор, Деструктор

		#region Внутренние переменные

		private System.Collections.Generic.List<ParamFlyComboBox> aKey = null;

		#endregion Внутренние переменные

		#region Свойства
		/// <summary>
		/// Список. 
		/// </summary>
		public System.Collections.Generic.List<ParamFlyComboBox> Item
		{
			get
			{
				// Returns the live list, not a copy, so changes made by callers alter this
				// collection directly.
				return aKey;
			}
		}

		#endregion Свойства

		#region Методы

		/// <summary>
		/// Метод добавления в список.
		/// </summary>
		/// <param name="aParamFlyComboBox"></param>
		public void Add(ParamFlyComboBox aParamFlyComboBox)
		{
			// No duplicate check; items keep insertion order.
			aKey.Add(aParamFlyComboBox);
		}
		
		/// <summary>
		/// Очистить коллекцию.
		/// </summary>
		public void Clear()
		{
			// Empties the same instance, so a list obtained from Item earlier also becomes empty.
			aKey.Clear();
		}

		#endregion Методы
	}
}
