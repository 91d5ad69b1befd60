/*
 * Carries four SQL fragments to add to the select, from, where and order-by parts, each starting
 * as an empty string rather than null.
 */
namespace TallaVel
{
    public class ParamsBuiltSQLEvent
    {
        public string AddSelect;
        public string AddFrom;
        public string AddWhere;
        public string AddOrderBy;

        public ParamsBuiltSQLEvent()
        {
            AddSelect = string.Empty;
            AddFrom = string.Empty;
            AddWhere = string.Empty;
            AddOrderBy = string.Empty;
        }
    }
}
