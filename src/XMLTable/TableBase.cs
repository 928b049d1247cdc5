/*
 * The base table row with idx, plus static lookups that filter XMLTableManager.table's list for a
 * Table key to rows of type T.
 */
namespace XMLTable{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using static Enums;
	using FenbeNia;
	
	public class TableBase {
		public TableBase () {
			
		}
		
		virtual public int idx {get; set;}
		
		public static IEnumerable<T> GetTable<T>( Table tbl ) {
			return XMLTableManager.table[tbl].OfType<T>();
		}
		
		public static T GetTable<T>( Table tbl, int idx ) {
			// idx here is the position among T rows, not the idx property.
			return XMLTableManager.table[tbl].OfType<T>().ElementAt( idx );
		}
		
	}
}
