/*
 * Room level record with a level name, gp requirement, a boy, three fp values and linked text,
 * story and voice indexes.
 */
using FenbeNia;
using UnityEngine;


namespace XMLTable
{
    public class RoomTable : ItemTable
    {
        public RoomTable()
        {
        }
	
        public virtual string lvName { get; set; }
        public virtual int gpReq { get; set; }

        public virtual int boy { get; set; }
        /// <summary>
        /// Three separate fp fields with no array getter, so callers read each one by name.
        /// </summary>
        public virtual int fp0 { get; set; }
        public virtual int fp1 { get; set; }
        public virtual int fp2 { get; set; }

        public virtual string ment { get; set; }
        public virtual int storyIdx { get; set; }
        public virtual int voiceIdx { get; set; }
    }
}
