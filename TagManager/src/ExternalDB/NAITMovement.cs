/*
 * Builds and uploads a NAIT animal movement, either sending or receiving, with one movement record
 * per scanned tag. CheckColumnNames binds the per-tag From and To NAIT numbers to imported columns
 * by prefix, and load_instance reads each tag's values through ColumnAssignableParam.
 * load_instance also builds a summary that shows the shared From and To numbers, or Multiple. It
 * stores the request in a field, and Submit sends it through the MovementUpload SOAP call. Submit
 * writes an error text or OK into a new Result column for each tag and counts the successes.
 */
using System;
using System.Data;
using TagManager.ExternalDB;
using System.ServiceModel;
using System.ServiceModel.Channels;
using RFIDTag = GarlaFen.RFIDTag;


namespace TagManager.ExternalDB
{
	public class NAITMovement : NAITTransaction
	{
        private Parameter move_date;
        private Parameter move_type;
        /// <summary>
        /// Both are PerTag as well as PerTransaction; CheckColumnNames can bind either one to an
        /// import column.
        /// </summary>
        private NAIT_Number_Parameter nait_from, nait_to;

        /// <summary>
        /// Built by load_instance and read by Submit, so load_instance has to run first.
        /// </summary>
        private NAITSchema.MovementUploadRequest request = null;

        public NAITMovement(NAIT owner)
            : base(owner)
		{
            Name = "Animal Movement";
            UsesTags = true;
            move_date = new Parameter()
            {
                Name = "Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            // Option index 0 is Sending and 1 is Receiving; load_instance tests only for 0.
            move_type = new Parameter()
            {
                Name = "Move Type",
                PerTransaction = true,
                Type = ParameterType.SingleOption,
                Options = new string[] { "Sending", "Receiving" },
                Prefill = true,
                Required = true
            };
            nait_from = new NAIT_Number_Parameter(Database)
            {
                Name = "From NAIT Number",
                PerTag = true,
                PerTransaction = true,
                Required = true
            };
            nait_to = new NAIT_Number_Parameter(Database)
            {
                Name = "To NAIT Number",
                PerTag = true,
                PerTransaction = true,
                Required = true
            };
            Params = new Parameter[] { move_date, move_type, nait_from, nait_to };
		}

        /// <summary>
        /// Columns named with an NA1 prefix feed the From number and NA2 the To number,
        /// case-insensitively; a later match overrides an earlier one.
        /// </summary>
        protected override void CheckColumnNames(string[] user_fields)
        {
            for (int i = 0; i < user_fields.Length; i++)
            {
                string f = user_fields[i];
                if (f.StartsWith("NA1", StringComparison.OrdinalIgnoreCase))
                    nait_from.AssignColumn(i);
                else if (f.StartsWith("NA2", StringComparison.OrdinalIgnoreCase))
                    nait_to.AssignColumn(i);
            }
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.MovementUploadRequest();
            request.Movements = new NAITSchema.ListOfMovements();
            // The summary starts here and gets its From and To lines after the loop.
            SummaryText = "Movement:\r\n" + InstanceData.Tags.Count + " animals\r\n";
            string sentFrom = null, sentTo = null;
            string date = InstanceData.GetParamDate(move_date).ToString("yyyy-MM-dd");
            // Option 0 (Sending) fills DateSent, otherwise DateReceived, so only one date is ever
            // set per record.
            bool sending = InstanceData.GetParamInt(move_type) == 0;
            // The wrappers are created once per load and then queried for each tag.
            var from_param = new ColumnAssignableParam(InstanceData, nait_from);
            var to_param = new ColumnAssignableParam(InstanceData, nait_to);

            foreach (var t in InstanceData.Tags)
            {
                var record = new NAITSchema.Movement();
                if (sending)
                    record.DateSent = date;
                else
                    record.DateReceived = date;
                record.NAITRFID = ((RFIDTag)t.RFID).ToString();
                // Each tag may carry its own number from an assigned column, otherwise the
                // transaction value.
                record.SendingNAITNumber = from_param.GetValue(t);
                // Tracks whether every tag shares one From number; once values differ the summary
                // shows "Multiple". With no tags it stays null.
                if (sentFrom == null)
                {
                    sentFrom = record.SendingNAITNumber;
                }
                else if (sentFrom != "Multiple" && sentFrom != record.SendingNAITNumber)
                {
                    sentFrom = "Multiple";
                }
                // Tracked the same way as the From number: To values X, X, Y leave sentTo at X
                // after two tags and turn it into Multiple on the third.
                record.ReceivingNAITNumber = to_param.GetValue(t);
                if (sentTo == null)
                {
                    sentTo = record.ReceivingNAITNumber;
                }
                else if (sentTo != "Multiple" && sentTo != record.ReceivingNAITNumber)
                {
                    sentTo = "Multiple";
                }
                request.Movements.Add(record);
            }
            // With no tags both trackers are still null, and string concatenation treats null as
            // empty, so the lines read "From " and "To " with no number.
            SummaryText += "From " + sentFrom + "\r\nTo " + sentTo;
            return true;               
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            // Reset before the upload so that a failed call leaves the instance incomplete.
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;
            NAITSchema.MovementUploadResponse response = null;
            try
            {
                response = soap_transaction<NAITSchema.MovementUploadResponse>("MovementUpload", request);
            }
            catch (Exception e)
            {
                SummaryText = "Error:\r\n" + e.Message;
                // Returns before the Result column is added, so the tags' field data stays
                // unchanged.
                return false;
            }
            send_message("Processing response...");
            send_progress(1, 1);
            // Added once per completed call, so each repeated Submit appends another column.
            InstanceData.FieldNames.Add("Result");
            // Errors and successes each write one Result cell, indexed by the 1-based submitted
            // sequence number.
            foreach (var e in response.ErrorMovementUpload)
            {
                InstanceData.Tags[e.SubmittedRecordSequenceNumber - 1].FieldData.Add(e.ErrorDesc);
            }
            foreach (var s in response.SuccessMovementUpload)
            {
                InstanceData.Tags[s.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                // SuccessCount grows by one for each success record.
                InstanceData.SuccessCount++;
            }
            SummaryText = "Movement complete:\r\n" + response.SuccessMovementUpload.Count + " successful\r\n" 
                + response.ErrorMovementUpload.Count + " failed";
            // Set only after every result cell is written, together with the summary built from
            // the response.
            InstanceData.Complete = true;
            return true; 
        }
	}
}
