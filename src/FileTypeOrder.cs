/*
 * Holds a list of lowercase file extension strings, without leading dots, in a fixed written
 * order, and exposes it through one read/write property; nothing here sorts, filters or looks up
 * entries.
 */
namespace ExcelReader2
{
	public class FileTypeOrder
	{
		/// <summary>
		/// Each instance builds its own array, and the entries keep exactly the order written here.
		/// </summary>
		private string[] myExtensions = new string[] 
		{
			"ao",
			"bct",
			"a18",
			"che",
			"chr",
			"chs",
			"d16",
			"psa",
			"d18",
			"chl",
			"cyc",
			"e18",
			"c20",
			"d13",
			"psi",
			"d9",
			"d10",
			"pss",
			"d11",
			"s18",
			"s16",
			"s13",
			"s11",
			"sec",
			"s10",
			"s14",
			"s12",
			"stc",
			"fts",
			"psc",
			"d12",
			"d8",
			"d8b",
			"c17",
			"fce",
			"fch",
			"afd",
			"sfd",
			"ofd",
			"yfd",
			"tfd",
			"fvr",
			"fct",
			"dsa",
			"dtr",
			"hol",
			"iao",
			"b13",
			"c13",
			"ls",
			"lkh",
			"ltt",
			"f1",
			"e3",
			"c1",
			"d1",
			"e2",
			"c4",
			"d4",
			"e1",
			"a1",
			"a19",
			"otl",
			"e7",
			"e8",
			"e6",
			"e5",
			"b20",
			"b5",
			"c5",
			"d5",
			"b6",
			"c6",
			"d6",
			"b2",
			"b7",
			"c2",
			"d2",
			"d7",
			"b17",
			"c7",
			"b1",
			"a3",
			"a2",
			"e4",
			"ref",
			"rmx",
			"rsd",
			"sae",
			"sar",
			"b10",
			"c10",
			"e11",
			"b11",
			"c11",
			"ssm",
			"sfs",
			"sta",
			"tc",
			"tad",
			"td",
			"btr",
			"ftr",
			"trn",
			"tal",
			"tce",
			"tcr",
			"tre",
			"trr",
			"b3",
			"b8",
			"ycs"
		};
		public string[] extensions
		{
			get
			{
				// Returns the array itself, not a copy, so a caller that changes elements changes
				// this instance's list.
				return myExtensions;
			}
			set
			{
				// Replaces the whole list with no check, so null or an empty array is stored as
				// given.
				myExtensions = value;
			}
		}
	}
}
