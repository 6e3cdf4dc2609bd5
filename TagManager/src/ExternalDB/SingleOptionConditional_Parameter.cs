/*
 * Makes a parameter visible only when its single-option selector is visible and the selector's
 * input parses as an integer equal to the given condition; null or unparsable input hides it.
 */
using System;
using System.Diagnostics;

namespace TagManager.ExternalDB
{
    public class SingleOptionConditional_Parameter : Parameter
    {
        private Parameter animal_type = null;
        private int condition = -1;

        public SingleOptionConditional_Parameter(Parameter select, int cond)
            : base()
        {
            Debug.Assert(select.Type == ParameterType.SingleOption);
            animal_type = select;
            condition = cond;
        }

        public override bool IsVisible()
        {
            if (animal_type.IsVisible() == false)
                return false;
            int choice = -1;
            // With condition 2, input "2" shows the parameter, while "1" or empty hides it.
            if (int.TryParse(animal_type.InputValue, out choice))
            {
                return (choice == condition);
            }
            return false;
        }
    }
}
