/*
 * Shows a parameter only when its subgroup selector exists and the selector's input parses as
 * boolean true; a missing selector or unparsable value hides it.
 */
namespace TagManager.ExternalDB
{
    public class SubgroupParameter : Parameter
    {
        private ParameterSubgroupSelect parent = null;
        public SubgroupParameter(ParameterSubgroupSelect select)
            : base()
        {
            parent = select;
        }

        public override bool  IsVisible()
        {
 	        if (parent == null) return false;
            bool b = false;
            if (bool.TryParse(parent.InputValue, out b)) return b;
            else return false;
        }
    }
}
