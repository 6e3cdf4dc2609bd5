/*
 * Copies an existing config variable but gives it another type, as GetVariables does for the
 * Bluetooth address.
 */
namespace GarlaFen
{
    public class ValbelioConfigVariable : DorlaviaConfigVariable
    {
        public ValbelioConfigVariable(DorlaviaConfigVariable copy, ConfigVariableType new_type) : base(copy)
        {
            _type = new_type;
        }
    }
}
