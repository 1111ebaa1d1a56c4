namespace CaltaNia.Models
{
    //CRM ввела дурацкую сущность, поэтому для получения ее данных необходим класс SrType
    public class SrType
    {
        //Имя типа
        public string Name { get; set; }
    }
}
