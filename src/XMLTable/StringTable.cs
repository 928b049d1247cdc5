/*
 * A strings-table row pairing a type code with text, plus static lookups over the rows of one
 * StringTableType.
 */
namespace XMLTable{
	using UnityEngine;
	using System;
	using System.Linq;
	using static Enums;
	using FenbeNia;
	public class StringTable : TableBase{
		
		public StringTable(){
			Lumi.InitTableStringProperty<StringTable> ( this );
		}
		
		virtual public int type { get; set; }
		virtual public string value { get; set; }

		public static string GetMent( StringTableType type, int idx=0 ) {
			// Returns the idx-th row of that type, counting in table order, and throws if fewer
			// than idx+1 rows match.
			return XMLTableManager.table [Table.strings].OfType<StringTable>().Where(t => t.type == (int)type).ElementAt( idx ).value;
		}
		
		// type 내부에 랜덤으로 출력
		public static string GetMentRandom( StringTableType type ) {
			var stList = TableBase.GetTable<StringTable>( Table.strings ).Where(t => t.type == (int)type );
			// The integer Random.Range excludes its upper bound, so any matching row can be
			// picked; no matches throws.
			return stList.ElementAt( UnityEngine.Random.Range( 0, stList.Count() ) ).value;
		}
		
	}
		
}
