/*
 * Shows a parameter only while the NLIS database's current user type equals the type given at
 * construction, checked afresh on each IsVisible call.
 */
namespace TagManager.ExternalDB
{
    public class NlisUserConditionParam : Parameter
    {
        private NLIS db;
        private NLIS.NLISUserType user_type;
        public NlisUserConditionParam(NLIS database, NLIS.NLISUserType user)
            : base()
        {
            db = database;
            user_type = user;
        }

        public override bool IsVisible()
        {
            return (db.NLIS_UserType == user_type);
        }
    }
}
