/*
 * Holds a test's code, acronym and description as plain strings.
 */
namespace MelneRo
{
	public class TestCode
	{
		public string Code { get; set; }
		public string Acronym { get; set; }
		public string Description { get; set; }
	}
}
