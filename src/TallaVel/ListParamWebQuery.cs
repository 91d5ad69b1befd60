namespace TallaVel
{
	/// <summary>
	/// ListParamDictionary. Список структур с параметрами, 
	/// передаваемыми в компонент - мастер заполнения
	/// </summary>
	public class ListParamWebQuery
	{
		#region Конструктор, Деструктор

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ListParamWebQuery()
		{
			// Created here, so Item never returns null after construction.
			aKey = new System.Collections.Generic.List<ParamWebQuery>();
		}

		#endregion Конструктор, Деструктор

		#region Внутренние переменные

		private System.Collections.Generic.List<ParamWebQuery> aKey = null;

		#endregion Внутренние переменные

		#region Свойства
		/// <summary>
		/// Список. 
		/// </summary>
		public System.Collections.Generic.List<ParamWebQuery> Item
		{
			get
			{
				// Returns the inner list, not a copy; callers' changes affect this object.
				return aKey;
			}
		}

		#endregion Свойства

		#region Методы

		/// <summary>
		/// Метод добавления в список.
		/// </summary>
		/// <param name="aParamWebQuery"></param>
		public void Add(ParamWebQuery aParamWebQuery)
		{
			aKey.Add(aParamWebQuery);
		}
		
		/// <summary>
		/// Очистить коллекцию.
		/// </summary>
		public void Clear()
		{
			// Clears in place; references previously taken from Item see the empty list.
			aKey.Clear();
		}
		#endregion Методы
	}
}
