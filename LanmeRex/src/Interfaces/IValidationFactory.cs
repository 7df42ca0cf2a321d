using System.Collections.Generic;

namespace LanmeRex.Interfaces
{
    /// <summary>
    /// Hands out one validator per kind of check, all bound to the same model snapshot.
    /// </summary>
    public interface IValidationFactory
    {
        RevitModelData RevitModelData { get; }

        IValidateRoof GetValidator(Validation validation);

        Dictionary<Validation, IValidateRoof> GetValidators();
    }
}
