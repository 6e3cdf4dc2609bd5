/*
 * Builds and submits a NAIT tag replacement, in which each scanned tag is registered as the
 * replacement for an old tag read from an imported column. CheckColumnNames picks that column, and
 * load_instance turns every tag row plus the one chosen reason into a ReplaceTags request held in
 * a field. Submit sends that request and writes a result into each row, so load_instance must run
 * before Submit.
 */
using System;
using System.Linq;
using TagManager.Entities;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    class NAITReplaceTag : NAITTransaction
    {
        /// <summary>
        /// Built by load_instance and sent by Submit; it stays null until load_instance has run.
        /// </summary>
        NAITSchema.ReplaceTagsRequest request = null;

        Parameter param_reason = null;
        Parameter param_old_tag = null;

        public NAITReplaceTag(NAIT nait) :
            base(nait)
        {
            Name = "Tag Replacement";
            UsesTags = true;
            // The option order matters: load_instance maps the chosen index onto the code at the
            // same position in its reason table, so a new option needs a matching code there.
            param_reason = new Parameter()
            {
                Name = "Reason",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Tag Lost", "Tag Damgaged", "Wrong tag registered" },
                PerTransaction = true,
                Required = true,
            };
            param_old_tag = new Parameter()
            {
                Name = "Replaced RFID",
                PerTag = true,
            };
            Params = new Parameter[] { param_reason, param_old_tag };
        }

        public override bool IsVisible()
        {
            return ((NAIT)Database).PICA_Type == NAIT.PICAType.Farmer;
        }

        /// <summary>
        /// Assigns the old-tag column to the first field whose upper-cased name contains RFID or
        /// VISUAL, then stops looking; if no field matches, nothing is assigned here.
        /// </summary>
        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string colname = user_fields[i];

                if (colname.ToUpper().Contains("RFID"))
                {
                    param_old_tag.AssignColumn(i);
                    break;
                }
                if (colname.ToUpper().Contains("VISUAL"))
                {
                    param_old_tag.AssignColumn(i);
                    break;
                }
            }
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.ReplaceTagsRequest();
            request.ReplaceTags = new NAITSchema.ListOfReplaceTag();
            SummaryText = DisplayedName + "\r\n" + InstanceData.Tags.Count + " animals\r\n";

            int reason_index = InstanceData.GetParamInt(param_reason);

            // Indexed by the chosen Reason option: the first option gives TL, the second TD and
            // the third WT.
            string[] reason_mapping = new string[] { "TL", "TD", "WT" };

            int old_tag_col = param_old_tag.Column;

            foreach (TagRead read in InstanceData.Tags)
            {
                NAITSchema.ReplaceTag req = new NAITSchema.ReplaceTag();

                req.ReplacementTagID = ((RFIDTag)read.RFID).ToString();
                // A missing old-tag column is only detected inside the loop, so with no tags no
                // error is raised and an empty request is built.
                if (old_tag_col >= 0)
                {
                    req.NAITRFID = RFIDTag.FromString(read.FieldData[old_tag_col], RFIDTag.RFIDParseMode.FullTagRightAligned).ToString();
                }
                else
                {
                    InstanceData.Log.Add(new TransactionLog() { Timestamp = DateTime.Now, Message = "No Replacement tags" });
                    throw new Exception("Input \"NAIT RFID\" or \"NAIT Visual Tag\" column");
                }

                req.TagReplacementReason = reason_mapping[reason_index];

                request.ReplaceTags.Add(req);
            }

            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            NAITSchema.ReplaceTagsResponse response = null;
            try
            {
                response = soap_transaction<NAITSchema.ReplaceTagsResponse>("ReplaceTags", request);
            }
            catch (Exception exc)
            {
                SummaryText = "Error:\r\n" + exc.Message;
                return false;
            }

            send_message("Processing response...");
            send_progress(1, 1);

            // Adds a single Result column; each row gets its text appended by the loops below.
            InstanceData.FieldNames.Add("Result");

            if (response.ErrorTagRecords != null)
            {
                foreach (NAITSchema.ErrorReplaceTagRecord err in response.ErrorTagRecords)
                    InstanceData.Tags[err.SubmittedRecordSequenceNumber - 1].FieldData.Add(err.ErrorDesc);
            }

            if (response.SuccessTagRecords != null)
            {
                foreach (NAITSchema.SuccessTagRecord suc in response.SuccessTagRecords)
                    InstanceData.Tags[suc.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                // The failed count is every tag not listed as a success: for example, 10 tags with
                // 7 success records shows 3 failed, including any row the response lists in
                // neither collection.
                InstanceData.SuccessCount = response.SuccessTagRecords.Count;
            }

            SummaryText = DisplayedName + "\r\n" + InstanceData.SuccessCount + " successful\r\n" + (InstanceData.Tags.Count - InstanceData.SuccessCount) + " failed\r\n";
            InstanceData.Complete = true;

            return true;
        }
    }
}
