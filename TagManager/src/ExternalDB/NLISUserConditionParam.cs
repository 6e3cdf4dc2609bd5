/*
 * A parameter that is visible only when the database's current NLIS user type equals the type
 * given to its constructor.
 */
using TagManager.ExternalDB;

namespace TagManager.ExternalDB
{
    public class NlisUserConditionParam : Parameter
    {
        private readonly NLIS db;

        private readonly NLIS.NLISUserType user_type;
        
        public NlisUserConditionParam(NLIS database, NLIS.NLISUserType user)
        {
            this.db = database;
            this.user_type = user;
        }

        public override bool IsVisible()
        {
            return this.db.NLIS_UserType == this.user_type;
        }
    }
}
