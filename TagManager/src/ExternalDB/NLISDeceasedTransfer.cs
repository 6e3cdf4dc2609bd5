/*
 * Records killed animals as an NLIS transfer to a fixed deceased destination. It reuses
 * NLISTransfer's parameters and request building, and only replaces and pins the destination PIC.
 */
using TagManager.Entities;

namespace TagManager.ExternalDB
{
    internal class NLISDeceasedTransfer : NLISTransfer
    {
        public NLISDeceasedTransfer(NLIS nlis)
            : base(nlis)
        {
            Name = "Kill";
            // The parameter is hidden, not remembered and not imported, so the user never sets it;
            // load_instance fills it in.
            param_pic_to = new NLIS_PIC_Parameter(Database)
            {
                Name = "PIC To",
                PerTransaction = true,
                PerTag = false,
                Required = false,
                Hidden = true,
                ImportExport = false,
                Remember = ParameterRememberOption.None
            };
            Params = new Parameter[] { param_move_date, param_pic_from, param_pic_to, param_vendor_dec, param_third_party_authority, param_third_party_firstname, param_third_party_surname, third_party_disclaimer, param_third_party_disclaimer };
        }

        public override bool IsVisible()
        {
            return ((NLIS)Database).NLIS_UserType != NLIS.NLISUserType.Saleyard && ((NLIS)Database).NLIS_UserType != NLIS.NLISUserType.Processor;
        }

        public override string DisplayedName
        {
            get { return Name; }
        }

        protected override bool load_instance()
        {
            // The fixed destination is set here, after LoadData copied the entered values, so it
            // also goes into the instance that the base builds the request from.
            param_pic_to.ValidateInput("deceased");
            InstanceData.ParamValues[param_pic_to.Name] = param_pic_to.InputValue;

            // The summary is replaced only when the base load succeeds; otherwise the base's false
            // result is passed on.
            if (base.load_instance())
            {
                SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\n";

                return true;
            }
            else
                return false;
        }
    }
}
