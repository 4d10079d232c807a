/*
 * Value types that pair a usage category or unit code with a display text, using read-only
 * properties that only the constructor sets. BruksenhetStruct also keeps an integer index
 * alongside its string code.
 */
using ZedGraph;

namespace Innemodul
{
    public struct BruksKategoriStruct
    {
        private enBrukskategori Val;
        private string Desc;
        public enBrukskategori val { get { return Val; } }
        public string desc { get { return Desc; } }
        public BruksKategoriStruct(enBrukskategori value, string descr)
        {
            Val = value;
            Desc = descr;
        }
    }

    public struct BruksenhetStruct
    {
        private string Val;
        private int Idx;
        private string Desc;
        public string val { get { return Val; } }
        public int idx { get { return Idx; } }
        public string desc { get { return Desc; } }
        /// <summary>
        /// The parameters come in the order value, description, index, while the fields are
        /// declared value, index, description.
        /// </summary>
        public BruksenhetStruct(string value, string descr, int index)
        {
            Val = value;
            Desc = descr;
            Idx = index;
        }
    }
}
