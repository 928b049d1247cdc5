/*
 * Mission record with a display name and an integer reward value.
 */
using FenbeNia;

namespace XMLTable
{
    public class MissionTable : TableBase
    {
        public MissionTable()
        {
        }

        public virtual string name { get; set; }
        public virtual int reward { get; set; }
    }
}
