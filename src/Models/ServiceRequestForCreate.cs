using System;

namespace CaltaNia.Models
{
	//Класс для ввода информации о создании обращения
	public class ServiceRequestForCreate
	{
		//Type - claim type в CRM'е
		public string Type { get; set; }

		//Store  - за каким filling station обращение
		public string Store { get; set; }

		//GasStationId - id бензоколонки из тоже CRM'а (пригодится для того, чтобы идентифицировать к какой организации обращение)
		public string Gasstationid { get; set; }

		//Description - описание обращения
		public string Description { get; set; }
		
		//ServiceRequestAttachment -- Прикрепленные файлы
		public ServiceRequestAttachmentClass[] ServiceRequestAttachment { get; set; }

	}
}
