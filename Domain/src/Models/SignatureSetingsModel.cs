/*
 * Two signature flags, for employee and operator, both false by default.
 */
namespace Domain.Models {
    public class SignatureSetingsModel{
        public bool ShowEmployeeSignature {get;set;} = false;

        public bool ShowOperatorSignature {get;set;} = false;
    }
}
