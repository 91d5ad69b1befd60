/*
 * Keeps an ordered list of ParamFilter entries, created empty by the constructor; Add appends,
 * Clear empties, and Item hands out that same live list.
 */
using System.Collections.Generic;

namespace TallaVel
{
    public class ListParamFilter
    {
        private List<ParamFilter> aKey = null;
        public ListParamFilter()
        {
            aKey = new List<ParamFilter>();
        }

        public List<ParamFilter> Item
        {
            get
            {
                return aKey;
            }
        }

        public void Add(ParamFilter aParamFilter)
        {
            aKey.Add(aParamFilter);
        }

        public void Clear()
        {
            aKey.Clear();
        }
    }

}
