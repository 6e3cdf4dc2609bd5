/*
 * Links Boolean selectors to dependent parameters. A SubgroupParameter is visible only while its
 * selector's input parses as true. When it has no selector, or the input is unset or not Boolean,
 * it stays hidden.
 */
using TagManager.Entities;

namespace TagManager.ExternalDB
{
    public class ParameterSubgroupSelect : Parameter
    {
        public ParameterSubgroupSelect()
        {
            this.Type = ParameterType.Boolean;
        }
    }

    public class SubgroupParameter : Parameter
    {
        private ParameterSubgroupSelect parent;

        public SubgroupParameter(ParameterSubgroupSelect select)
        {
            this.parent = select;
        }

        public override bool IsVisible()
        {
            if (this.parent == null) return false;
            bool selection = false;
            return bool.TryParse(this.parent.InputValue, out selection) && selection;
        }
    }
}
