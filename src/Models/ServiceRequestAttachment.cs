namespace CaltaNia.Models
{
	/// <summary>
	/// Attachment as raw bytes, unlike ServiceRequestAttachmentClass, which holds the file as a
	/// string.
	/// </summary>
	public class ServiceRequestAttachment
	{
		//ActivityFileBuffer -- Файл
		public byte[] ActivityFileBuffer { get; set; }

		//ActivityFileExt -- Формат файла
		public string ActivityFileExt { get; set; }

		//ActivityFileName -- Имя файла
		public string ActivityFileName { get; set; }
	}
}
