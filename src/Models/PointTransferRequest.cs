namespace CaltaNia.Models
{
	/// <summary>
	/// Points are sent as a string and are not checked for being numeric or positive here.
	/// </summary>
	public class PointTransferRequest
	{
		/// <summary>
		/// Номер карты пользователя
		/// </summary>
		public string CardNum { get; set; }

		/// <summary>
		/// Количество баллов для перевода
		/// </summary>
		public string Points { get; set; }
	}
}
