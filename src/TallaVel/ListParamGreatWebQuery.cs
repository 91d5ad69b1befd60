namespace TallaVel
{
	/// <summary>
	/// ListParamGreatWebQuery. Список структур с параметрами, 
	/// передаваемыми в компонент - мастер заполнения
	/// </summary>
	public class ListParamGreatWebQuery
	{
		#region Конструктор, Деструктор

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ListParamGreatWebQuery()
		{
			aKey = new System.Collections.Generic.List<ParamGreatWebQuery>();
		}

		#endregion Конструктор, Деструктор

		#region Внутренние переменные

		private System.Collections.Generic.List<ParamGreatWebQuery> aKey = null;

		#endregion Внутренние переменные

		#region Свойства
		/// <summary>
		/// Список. 
		/// </summary>
		public System.Collections.Generic.List<ParamGreatWebQuery> Item
		{
			get
			{
				// Hands out the inner list itself; callers can add, remove or reorder entries
				// through it.
				return aKey;
			}
		}

		#endregion Свойства

		#region Методы

		/// <summary>
		/// Метод добавления в список.
		/// </summary>
		/// <param name="aParamGreatWebQuery"></param>
		public void Add(ParamGreatWebQuery aParamGreatWebQuery)
		{
			// Duplicates are accepted; entries stay in the order added.
			aKey.Add(aParamGreatWebQuery);
		}
		
		/// <summary>
		/// Очистить коллекцию.
		/// </summary>
		public void Clear()
		{
			// Keeps the same list instance, so references taken from Item see it empty.
			aKey.Clear();
		}
		#endregion Методы
	}
}
