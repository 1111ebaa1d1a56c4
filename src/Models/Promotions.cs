using Newtonsoft.Json;

namespace CaltaNia.Models
{
	/// <summary>
	/// Dates arrive as strings and are not parsed here, so comparisons must parse them first.
	/// </summary>
	public class Promotions
	{
		/// <summary>
		/// Дата начала акции
		/// </summary>
		[JsonProperty("startDate")]
		public string StartDate { get; set; }

		/// <summary>
		///	Дата окончания акции
		/// </summary>
		[JsonProperty("endDate")]
		public string EndDate { get; set; }

		/// <summary>
		/// Ссылка на картинку
		/// </summary>
		[JsonProperty("imgLink")]
		public string ImgLink { get; set; }

		/// <summary>
		/// Ссылка на акцию
		/// </summary>
		[JsonProperty("promotionLink")]
		public string PromotionLink { get; set; }

		/// <summary>
		/// Есть ли партнерский оффер?
		/// </summary>
		[JsonProperty("partnerOffer")]
		public bool PartnerOffer { get; set; }

		/// <summary>
		/// Категория акции
		/// </summary>
		[JsonProperty("partnerCategory")]
		public string PartnerCategory { get; set; }
	}
}
