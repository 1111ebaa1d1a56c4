/*
 * Single-method contract that returns a boolean for a product name and amount.
 */
namespace CaltaNia.Interfaces
{
    public interface IPayAuthorizer
    {
        bool AuthorizePayment(string nameProduct, string amount);
    }
}
