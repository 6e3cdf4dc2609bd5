/*
 * Turns the scanned tags and the per-transaction kill parameters into a NAIT kill upload and
 * records the result for each tag. The constructor declares seven parameters, and the two disposal
 * parameters are each tied to one option index of the slaughter parameter. load_instance must run
 * before Submit, because it builds the request object that Submit sends through the inherited
 * soap_transaction helper. Submit then appends a Result column and fills it for each tag from the
 * server's success and error records.
 */
using System;
using TagManager.ExternalDB;
using System.ServiceModel;
using System.ServiceModel.Channels;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    public class NAITKill : NAITTransaction
    {
        /// <summary>
        /// Built fresh by load_instance with one record per tag in InstanceData.Tags order, then
        /// sent unchanged by Submit.
        /// </summary>
        private NAITSchema.KillUploadRequest request = null;

        private Parameter kill_date = null;
        private Parameter animal_type = null;
        private Parameter slaughter = null;
        /// <summary>
        /// Bound to slaughter option 0, while disposal_nonslaughter is bound to option 1;
        /// load_instance reads only the one that matches the chosen slaughter option.
        /// </summary>
        private SingleOptionConditional_Parameter disposal_slaughter = null;
        private SingleOptionConditional_Parameter disposal_nonslaughter = null;
        private NAIT_Number_Parameter nait_from = null;
        private NAIT_Number_Parameter nait_processor = null;

        public NAITKill(NAIT nait) : base(nait)
        {
            Name = "Kill";
            UsesTags = true;
            kill_date = new Parameter()
            {
                Name = "Kill Date",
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
            slaughter = new Parameter()
            {
                Name = "Slaughter",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Slaughter", "Death Non Slaughter" },
                PerTransaction = true,
                Required = true
            };
            disposal_slaughter = new SingleOptionConditional_Parameter(slaughter, 0)
            {
                Name = "Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Home Kill", "Disposed at a NAIT Location", "Meat Processor - for human", 
                    "Meat Processor - for pet food", "Animal Rendering Facility" },
                PerTransaction = true,
                Required = true
            };
            disposal_nonslaughter = new SingleOptionConditional_Parameter(slaughter, 1)
            {
                Name = " Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Disposed at a NAIT Location", "Animal Rendering Facility" },
                PerTransaction = true,
                Required = true
            };
            nait_from = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT From",
                PerTransaction = true,
                Required = true
            };
            nait_processor = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT of Processor",
                PerTransaction = true,
                Required = true
            };
            Params = new Parameter[] { kill_date, animal_type, slaughter, disposal_slaughter, disposal_nonslaughter, nait_from, nait_processor };
        }

        public override bool IsVisible()
        {
            // The transaction is offered only when the NAIT database is set up as a meat
            // processor.
            return ((NAIT)Database).PICA_Type == NAIT.PICAType.Processor;
        }

        protected override bool load_instance()
        {
            request = new NAITSchema.KillUploadRequest();
            request.KillRecords = new NAITSchema.ListOfKillRecord();
            SummaryText = DisplayedName + ":\r\n" + InstanceData.Tags.Count + " animals\r\n";
            string date = InstanceData.GetParamDate(kill_date).ToString("yyyy-MM-dd");
            string type = "C";
            // Option index 1 (Deer) sends "D"; index 0, or any other value, sends "C".
            if (InstanceData.GetParamInt(animal_type) == 1)
                type = "D";
            // Option 0 ("Slaughter") gives true and "Death Non Slaughter" gives false, and the
            // same flag goes into each record.
            bool slaughterbool = InstanceData.GetParamInt(slaughter) == 0;

            string disposal;
            int disposalindex = InstanceData.GetParamInt(slaughterbool ? disposal_slaughter : disposal_nonslaughter);
            // For slaughter, the code is the letter at the option's offset from 'A', so index 0
            // (Home Kill) gives "A" and index 4 (Animal Rendering Facility) gives "E". The
            // non-slaughter list is shorter, so its indices are mapped by hand to the same letters
            // those labels have in the slaughter list: 0 (NAIT Location) becomes "B" and 1
            // (Rendering) becomes "E".
            if (slaughterbool)
                disposal = char.ConvertFromUtf32((int)'A' + disposalindex);
            else
            {
                if (disposalindex == 0)
                    disposal = "B";
                else
                    disposal = "E";
            }

            foreach (var t in InstanceData.Tags)
            {
                var record = new NAITSchema.KillRecord();
                record.KillDate = date;
                record.NAITRFID = ((RFIDTag)t.RFID).ToString();
                record.AnimalType = type;
                record.Slaughter = slaughterbool;
                record.DisposalMethod = disposal;
                // Both NAIT numbers are parsed as integers once per tag, and every record carries
                // the same values.
                record.NAITNumberSentFrom = Int32.Parse(InstanceData.GetPropertyParam(nait_from));
                record.MeatProcessorNAITNumber = Int32.Parse(InstanceData.GetPropertyParam(nait_processor));
                request.KillRecords.Add(record);
            }
            return true;    
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            // The counters are reset first, so an upload that throws leaves Complete false and
            // SuccessCount at zero.
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;
            NAITSchema.KillUploadResponse response = null;
            try
            {
                response = soap_transaction<NAITSchema.KillUploadResponse>("KillUpload", request);
            }
            catch (Exception e)
            {
                // On a transport or server fault, the exception text becomes the summary and no
                // Result column is added.
                SummaryText = "Error:\r\n" + e.Message;
                return false;
            }
            send_message("Processing response...");
            send_progress(1, 1);
            InstanceData.FieldNames.Add("Result");
            // Sequence numbers are 1-based positions in the submitted list. Since records were
            // added in tag order, sequence number 3 maps to Tags[2], and that tag's Result cell is
            // filled with the error description.
            foreach (var e in response.ErrorKillRecords)
            {
                InstanceData.Tags[e.SubmittedRecordSequenceNumber - 1].FieldData.Add(e.ErrorDesc);
            }
            foreach (var s in response.SuccessKillRecords)
            {
                InstanceData.Tags[s.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
                InstanceData.SuccessCount++;
            }
            // The counts come from the server's two record lists rather than from the number of
            // tags sent.
            SummaryText = " Kill Complete:\r\n" + response.SuccessKillRecords.Count + " successful\r\n" + response.ErrorKillRecords.Count + " failed";
            InstanceData.Complete = true;
            return true;    
        }
    }
}
