/*
 * The plain RS420 reader: the RS4x0 text protocol without the RS430's own info, clock and
 * firmware paths. It answers "id" with UNITID(RS420).
 */
namespace GarlaFen
{
    public class ValbelioRS420 : ValbelioRS4x0
    {
        private readonly string[] unit_ids = { "UNITID(RS420)" };

        protected override string[] UnitIds() { return unit_ids; }

        public override string ProtocolName { get { return "Valbelio RS420"; } }
    }
}
