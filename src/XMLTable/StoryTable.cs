/*
 * One row of the story table, whose raw text columns come with derived integer accessors. The
 * accessors differ on bad text. ani, Face and Pos use TryParse and fall back to 0. Head,
 * LineDetail and FP use int.Parse and throw on non-numeric or null text. The array accessors build
 * a new array on every call, so writing into one does not change the row.
 */
namespace XMLTable{
	using UnityEngine;
	using FenbeNia;
	
	/// <summary>
	/// One row of the story table; properties are virtual and string-typed columns are filled by
	/// Lumi.InitTableStringProperty in the constructor.
	/// </summary>
	public class StoryTable : TableBase{
		public StoryTable(){
			Lumi.InitTableStringProperty<StoryTable> ( this );
		}
		
		virtual public string ani0 { get; set; }
		virtual public string ani1 { get; set; }

		public enum AniType : int {
			none		=  0,		
			fifo		=  1,
			appearL		=  2,
			appearR		=  3,
			appearC		=  4,
			choiceType0 = 	5,
			choiceType1=	6,
			choiceEnd	=	7,
			illust0		=	8,
			illust1		=	9,
			illust0end	=	10,
			illust1end	=	11,
			inapp		=	12,
			shake		=	13,
			flashback	=	14,
			minicut		=	15,
			chDress		=	16,
			zoomIn0		=	17,
			zoomIn1		=	18,
			zoomOut		=	19,
			voice		=	20,
			whiteFifo	=	21,
			gongySelectA	=	22,
			gongySelectB	=	23
		};
		
		
		public enum ChrType : int {
			player		= -1, 
			n1			=  10, 
			n2			=  11, 
			s_1			=  12, 
			s_2			=  13, 
			s_3			=  14, 
			s_4			=  15, 
			s_5			=  16, 
			s_6			=  17, 
		};
		
		
		/// <summary>
		/// Each slot that fails to parse stays 0, for example ani0 "3" and ani1 "" give {3, 0}.
		/// </summary>
		virtual public int[] ani { 
			get { 
			int[] a = new int[2];
			int.TryParse( ani0, out a[0] );
			int.TryParse( ani1, out a[1] );
			return a; 
			} 
		}
		virtual public string scene { get; set; }
		virtual public int listener { get; set; }
		virtual public int chr0 { get; set; }
		virtual public int chr1 { get; set; }
		/// <summary>
		/// Pairs chr0 and chr1 into a two-slot array.
		/// </summary>
		virtual public int[] Chr { get{ return new int[] { chr0, chr1 }; } }
		virtual public string head { get; set; }
		virtual public int Head { get{ return int.Parse( head ); } }
		virtual public string face { get; set;}
		virtual public int Face { get{ int a = 0; int.TryParse( face, out a ); return a; } }
		virtual public string pos { get; set; }
		virtual public int Pos { get{ int a = 0; int.TryParse( pos, out a ); return a; } }
		virtual public string name { get; set; }		
		virtual public string line0 { get; set; }
		virtual public string line1 { get; set; }
		virtual public string line2 { get; set; }	
		virtual public string[] Line { get{ return new string[] { line0, line1, line2 }; } }
		
		virtual public string lineDetail0 { get; set; }
		virtual public string lineDetail1 { get; set; }
		virtual public string lineDetail2 { get; set; }
		/// <summary>
		/// A FormatException follows if any column is non-numeric, and an ArgumentNullException if
		/// any is null.
		/// </summary>
		virtual public int[] LineDetail {get { return new int[]{ int.Parse(lineDetail0), int.Parse(lineDetail1), int.Parse(lineDetail2) }; } }		
		
		virtual public string fp0 { get; set; } 
		virtual public string fp1 { get; set; } 
		virtual public string fp2 { get; set; } 
		/// <summary>
		/// Same parsing rules as LineDetail, applied to fp0 to fp2.
		/// </summary>
		virtual public int[] FP { get { return new int[]{ int.Parse(fp0), int.Parse(fp1), int.Parse(fp2) }; } }
		
		virtual public string bgm { get; set; }
		virtual public string sfx { get; set; }
		virtual public string img { get; set; }		
		virtual public int direct { get; set; }
		virtual public string voice { get; set; }
		virtual public int voiceChr { get; set; }
		virtual public int voiceImg1 { get; set; }
		virtual public int voiceImg2 { get; set; }
		/// <summary>
		/// Pairs voiceImg1 and voiceImg2.
		/// </summary>
		virtual public int[] VoiceImg { get{ return new int[] { voiceImg1, voiceImg2 }; } }

	}	
}
