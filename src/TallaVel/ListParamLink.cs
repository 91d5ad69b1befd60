namespace TallaVel
{
	/// <summary>
	/// ListParamLink. Список структур с параметрами, 
	/// передаваемыми в компонент - мастер заполнения
	/// </summary>
	public class ListParamLink
	{
		#region Конструктор, Деструктор

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ListParamLink()
		{
			// Created here, so Item is never null for a constructed object.
			aKey = new System.Collections.Generic.List<ParamLink>();
		}

		#endregion Конструктор, Деструктор

		#region Внутренние переменные

		private System.Collections.Generic.List<ParamLink> aKey = null;

		#endregion Внутренние переменные

		#region Свойства
		/// <summary>
		/// Список. 
		/// </summary>
		public System.Collections.Generic.List<ParamLink> Item
		{
			get
			{
				// Exposes the inner list directly; edits through it bypass Add and Clear.
				return aKey;
			}
		}

		#endregion Свойства

		#region Методы

		/// <summary>
		/// Метод добавления в список.
		/// </summary>
		/// <param name="aParam"></param>
		public void Add(ParamLink aParam)
		{
			aKey.Add(aParam);
		}
		
		/// <summary>
		/// Очистить коллекцию.
		/// </summary>
		public void Clear()
		{
			// Keeps the same list, so earlier references from Item see it empty.
			aKey.Clear();
		}
		#endregion Методы
	}
}
