/*
 * Extends Parameter with where a parameter sits within its family, its block and its applicative
 * function.
 */
namespace Atv71Interpreter
{
	/// <summary>
	/// Parameter 
	/// </summary>
	internal class RsxParameter : Parameter
	{
		/// <summary>
		/// Family fields start at -1, while the block and applicative-function positions start at
		/// 0.
		/// </summary>
		public int Family { get; set; } = -1;
		public int FamilyIndex { get; set; } = -1;

		public int Block { get; set; }
		public int BlockIndex { get; set; }

		public int AppFct { get; set; }
		public int AppFctIndex { get; set; }

		public RsxParameter()
		{
		}
	}
}
