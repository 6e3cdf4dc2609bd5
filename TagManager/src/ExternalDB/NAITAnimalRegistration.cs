/*
 * Builds and uploads a NAIT animal registration for the scanned tags, and is offered only when the
 * NAIT PICA type is Farmer. The constructor defines three required per-transaction parameters.
 * load_instance reads their values and turns each tag into one tag record in a request kept in a
 * field. Submit sends that request through the RegisterAnimals SOAP call, so load_instance has to
 * run first. Results come back by submitted sequence number and are written into a new Result
 * column beside each tag.
 */
using System;
using TagManager.Entities;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    /// <summary>
    /// NAIT animal registration: registers the scanned tags' animals at a NAIT location, one tag
    /// record per tag, all sharing the registration date, animal type and NAIT number.
    /// </summary>
    internal class NAITAnimalRegistration : NAITTransaction
    {
        /// <summary>
        /// Null until load_instance builds it; Submit sends whatever it holds.
        /// </summary>
        private NAITSchema.RegisterAnimalsRequest request = null;

        private Parameter registration_date = null;
        private Parameter animal_type = null;
        private NAIT_Number_Parameter nait_number = null;

        public NAITAnimalRegistration(NAIT nait)
            : base(nait)
        {
            Name = "Animal Registration";
            UsesTags = true;
            registration_date = new Parameter()
            {
                Name = "Registration Date",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };
            animal_type = new Parameter()
            {
                Name = "Animal Type",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Cattle", "Deer" },
                PerTransaction = true,
                Required = true
            };
            nait_number = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT Number",
                PerTransaction = true,
                Required = true
            };
            Params = new Parameter[] { registration_date, animal_type, nait_number };
        }

        public override bool IsVisible()
        {
            return ((NAIT)Database).PICA_Type == NAIT.PICAType.Farmer;
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.RegisterAnimalsRequest();
            request.TagRecords = new NAITSchema.ListOfTagRecord();
            // The summary shows the tag count and the NAIT number parameter's value before any
            // record is built.
            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\nat " + InstanceData.GetParam(nait_number) + "\r\n";

            string date = InstanceData.GetParamDate(registration_date).ToString("yyyy-MM-dd");
            // Cattle are C and deer D, as in the kill upload.
            string type = InstanceData.GetParamInt(animal_type) == 1 ? "D" : "C";
            // Parsed once and shared by all records; a non-numeric value makes Int32.Parse throw
            // here.
            int location = Int32.Parse(InstanceData.GetPropertyParam(nait_number));

            foreach (TagRead tag in InstanceData.Tags)
            {
                var record = new NAITSchema.TagRecord();
                record.IssueDate = date;
                record.NAITRFID = ((RFIDTag)tag.RFID).ToString();
                // Required by the record; the tags are identified by RFID only.
                record.NAITVisualTagID = "";
                record.NAITNumber = location;
                record.TagCategory = type;
                request.TagRecords.Add(record);
            }
            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            // Reset before the upload so that a failed call leaves the instance incomplete with no
            // successes.
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            NAITSchema.RegisterAnimalsResponse response = null;
            try
            {
                response = soap_transaction<NAITSchema.RegisterAnimalsResponse>("RegisterAnimals", request);
            }
            catch (Exception exc)
            {
                // On failure the summary holds only the error, and no Result column is added.
                SummaryText = "Error:\r\n" + exc.Message;
                return false;
            }

            send_message("Processing response...");
            send_progress(1, 1);

            // Added once per completed call, so a second Submit appends a second Result column.
            InstanceData.FieldNames.Add("Result");

            if (response.ErrorTagRecords != null)
            {
                // Sequence numbers are 1-based positions in the submitted list, which follows
                // InstanceData.Tags order; for example, number 3 writes into Tags[2].
                foreach (NAITSchema.ErrorTagRecord err in response.ErrorTagRecords)
                    InstanceData.Tags[err.SubmittedRecordSequenceNumber - 1].FieldData.Add(err.ErrorDesc);
            }

            if (response.SuccessTagRecords != null)
            {
                foreach (NAITSchema.SuccessTagRecord suc in response.SuccessTagRecords)
                    InstanceData.Tags[suc.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                // Taken from the response's count rather than counted in the loop.
                InstanceData.SuccessCount = response.SuccessTagRecords.Count;
            }

            // Failures are derived from the tag count, not from the error list: 10 tags with 7
            // successes report 3 failed.
            SummaryText = DisplayedName + ":\r\n" + InstanceData.SuccessCount + " successful\r\n" + (InstanceData.Tags.Count - InstanceData.SuccessCount) + " failed\r\n";
            InstanceData.Complete = true;

            return true;
        }
    }
}
