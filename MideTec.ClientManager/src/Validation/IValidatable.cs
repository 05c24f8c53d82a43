/*
 * Contract for request models that check their own fields and return a ValidationResult.
 */
namespace MideTec.ClientManager.Validation
{
    public interface IValidatable
    {
        ValidationResult Validate();
    }
}
