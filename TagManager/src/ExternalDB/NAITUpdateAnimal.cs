/*
 * Records a change of status for NAIT-registered animals: gone missing, found again, or dead with
 * slaughter and disposal details. The constructor wires the parameters so that only one of the
 * three dates can be given, and the follow-up questions appear only when their controlling
 * parameter applies. These follow-ups are the missing date for a find, the slaughter type and the
 * disposal method. load_instance reads the chosen case once, then builds one AnimalUpdate per tag
 * carrying that shared status and the tag's current NAIT number. Submit sends the UpdateAnimals
 * request and marks each row from the response.
 */
using System;
using TagManager.Entities;
using RFIDTag = GarlaFen.RFIDTag;

namespace TagManager.ExternalDB
{
    internal class NAITUpdateAnimal : NAITTransaction
    {
        /// <summary>
        /// All three date parameters share one group, so at most one of missing, found or death
        /// applies to a transaction.
        /// </summary>
        private MutuallyExclusiveParameter missing_date, found_date;
        private InputConditional_Parameter found_missing_date;
        private MutuallyExclusiveParameter death_date;

        private InputConditional_Parameter slaughter_type;
        private SingleOptionConditional_Parameter disposal_slaughter = null;
        private SingleOptionConditional_Parameter disposal_nonslaughter = null;

        private NAIT_Number_Parameter current_nait_location;

        private NAITSchema.UpdateAnimalsRequest request = null;

        public NAITUpdateAnimal(NAIT nait)
            : base(nait)
        {
            Name = "Update Animal";
            UsesTags = true;

            ParameterGroup mutually_exclusive = new ParameterGroup();
            missing_date = new MutuallyExclusiveParameter(mutually_exclusive)
            {
                Name = "Missing date",
                Type = ParameterType.Date,
                PerTransaction = true,
            };
            found_date = new MutuallyExclusiveParameter(mutually_exclusive)
            {
                Name = "Found date",
                Type = ParameterType.Date,
                PerTransaction = true,
            };

            death_date = new MutuallyExclusiveParameter(mutually_exclusive)
            {
                Name = "Date of Death",
                Type = ParameterType.Date,
                PerTransaction = true
            };
            // Marked both per tag and per transaction; load_instance resolves its value for each
            // tag through ColumnAssignableParam.
            current_nait_location = new NAIT_Number_Parameter(Database)
            {
                Name = "NAIT Number",
                PerTag = true,
                PerTransaction = true,
                Required = true, 
            };

            // Shown only when a death date is entered; index 0 means slaughter and index 1
            // non-slaughter, which load_instance turns into the Slaughter flag.
            slaughter_type = new InputConditional_Parameter(death_date, true)
            {
                Name = "Slaughter",
                Type = ParameterType.SingleOption,
                Options = new string[] { "Slaughter", "Death Non Slaughter" },
                PerTransaction = true,
                Required = true
            };

            // The option order is the submitted code: load_instance adds the index to 'A', so the
            // first option sends A and the fifth sends E.
            disposal_slaughter = new SingleOptionConditional_Parameter(slaughter_type, 0)
            {
                Name = "Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[]
                          {
                              "Home Kill",
                              "Disposed at a NAIT Location",
                              "Meat Processor - for human",
                              "Meat Processor - for pet food",
                              "Animal Rendering Facility"
                          },
                PerTransaction = true,
                Required = true
            };

            // The leading space makes this name differ from the slaughter disposal parameter's
            // name, since parameter values are keyed by name.
            disposal_nonslaughter = new SingleOptionConditional_Parameter(slaughter_type, 1)
            {
                Name = " Disposal Method",
                Type = ParameterType.SingleOption,
                Options = new string[]
                          {
                              "Disposed at a NAIT Location",
                              "Animal Rendering Facility"
                          },
                PerTransaction = true,
                Required = true
            };

            // The trailing space keeps this name distinct from missing_date's; it is required
            // because a found record still carries the date the animal went missing.
            found_missing_date = new InputConditional_Parameter(found_date, true)
            {
                Name = "Missing date ",
                Type = ParameterType.Date,
                PerTransaction = true,
                Required = true
            };

            Params = new Parameter[] { missing_date, found_date, death_date, current_nait_location, slaughter_type, disposal_slaughter, disposal_nonslaughter, found_missing_date };
        }

        public override bool IsVisible()
        {
            return ((NAIT)Database).PICA_Type == NAIT.PICAType.Farmer;
        }

        protected override bool load_instance()
        {
            SummaryText = "Update Animal:\r\n" + InstanceData.Tags.Count + " animals\r\n";

            request = new NAITSchema.UpdateAnimalsRequest();
            request.AnimalsUpdate = new NAITSchema.ListOfAnimalUpdate();

            DateTime? missingDate = null;
            DateTime? foundDate = null;
            DateTime? deathDate = null;
            bool? slaughter = null;
            string disposal_method = null;

            var columnLookup = new ColumnAssignableParam(InstanceData, current_nait_location);

            // The cases are checked in the order missing, found, death. If none is set, each
            // update carries only the tag and its location.
            if (InstanceData.HasParam(missing_date))
            {
                missingDate = InstanceData.GetParamDate(missing_date);
                SummaryText += "missing on " + missingDate.Value.ToShortDateString() + "\r\n";
            }
            else if (InstanceData.HasParam(found_date))
            {
                foundDate = InstanceData.GetParamDate(found_date);
                missingDate = InstanceData.GetParamDate(found_missing_date);
                SummaryText += "found on " + foundDate.Value.ToShortDateString() + "\r\n";
            }
            else if (InstanceData.HasParam(death_date))
            {
                deathDate = InstanceData.GetParamDate(death_date);
                SummaryText += "died on " + deathDate.Value.ToShortDateString() + "\r\n";

                // Index 0 (Slaughter) gives true; any other index gives false.
                slaughter = InstanceData.GetParamInt(slaughter_type) == 0;

                if (slaughter.Value)
                {
                    var si = InstanceData.GetParamInt(disposal_slaughter);
                    // For example, index 2, Meat Processor - for human, yields C.
                    disposal_method = (char.ConvertFromUtf32('A' + si));
                }
                else
                {
                    var si = InstanceData.GetParamInt(disposal_nonslaughter);
                    // Index 0 gives B and index 1 gives E, the same letters these two facilities
                    // get in the slaughter list, where they sit at positions 1 and 4.
                    disposal_method = (new string[] { "B", "E" })[si];
                }
            }

            foreach (TagRead tag in InstanceData.Tags)
            {
                NAITSchema.AnimalUpdate update = new NAITSchema.AnimalUpdate();
                update.NAITRFID = ((RFIDTag)tag.RFID).ToString();
                // int.Parse throws a FormatException on a non-numeric NAIT number, which aborts
                // the whole load.
                update.NAITNumberCurrentLocation = int.Parse(columnLookup.GetValue(tag));
                // A found animal sends both dates and a missing one only the missing date; all
                // dates go out as yyyy-MM-dd.
                if (missingDate != null || foundDate != null)
                {
                    update.MissingDetails = new NAITSchema.AnimalUpdate.MissingDetailsType();
                    update.MissingDetails.MissingDate = missingDate.Value.ToString("yyyy-MM-dd");
                    if (foundDate != null)
                        update.MissingDetails.FoundDate = foundDate.Value.ToString("yyyy-MM-dd");
                }
                else if (deathDate != null)
                {
                    update.DateOfDeath = deathDate.Value.ToString("yyyy-MM-dd");
                    // The slaughter flag and disposal code were chosen once above and are the same
                    // for every row.
                    update.Slaughter = slaughter;
                    update.DisposalMethod = disposal_method;
                }

                request.AnimalsUpdate.Add(update);
            }

            return true;
        }

        public override bool Submit()
        {
            send_message("Uploading...");
            send_progress(0, -1);
            InstanceData.SuccessCount = 0;
            InstanceData.Complete = false;

            NAITSchema.UpdateAnimalsResponse response = null;
            try
            {
                response = soap_transaction<NAITSchema.UpdateAnimalsResponse>("UpdateAnimals", request);
            }
            catch (System.Exception exc)
            {
                SummaryText = "Error:\r\n" + exc.Message;
                return false;
            }

            send_message("Processing response...");
            send_progress(1, 1);

            InstanceData.FieldNames.Add("Result");

            // Sequence numbers are 1-based positions in request order, which follows
            // InstanceData.Tags, so number 1 maps to Tags[0].
            foreach (NAITSchema.ErrorUpdateAnimalRecord err in response.ErrorUpdateAnimals)
            {
                InstanceData.Tags[err.SubmittedRecordSequenceNumber - 1].FieldData.Add(err.ErrorDesc);
            }

            foreach (NAITSchema.SuccessUpdateAnimalRecord suc in response.UpdatedAnimals)
            {
                InstanceData.Tags[suc.SubmittedRecordSequenceNumber - 1].FieldData.Add("OK");
            }

            // The failed count in the summary is every tag not listed as updated.
            InstanceData.SuccessCount = response.UpdatedAnimals.Count;
            SummaryText = "Update Animals Complete:\r\n" + InstanceData.SuccessCount + " successful\r\n" + (InstanceData.Tags.Count - InstanceData.SuccessCount) + " failed\r\n";
            InstanceData.Complete = true;

            return true;
        }
    }
}
