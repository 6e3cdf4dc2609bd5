namespace TagManager.ExternalDB
{
    /// <summary>
    /// Shown only while the controlling parameter is visible and its having input equals the given
    /// condition.
    /// </summary>
    public class InputConditional_Parameter : Parameter
    {
        private Parameter parent = null;
        private bool condition = true;

        public InputConditional_Parameter(Parameter parent, bool condition)
            : base()
        {
            this.parent = parent;
            this.condition = condition;
        }

        public override bool IsVisible()
        {
            return parent.IsVisible() && parent.HasInput == condition;
        }
    }
}
