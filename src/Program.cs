/*
 * Reads the connection string, blog ID and output file name from application settings and writes
 * that blog as UTF-8 BlogML.
 */
namespace MiteFen
{
	using System.Text;

	using System.Xml;

	public class Program
	{
		public static void Main()
		{
			using (XmlTextWriter writer = new XmlTextWriter(Properties.Settings.Default.OutputFileName, System.Text.Encoding.UTF8))
			{
				DotTextBlogMLWriter blogWriter = new DotTextBlogMLWriter(Properties.Settings.Default.ConnectionString, Properties.Settings.Default.BlogID);
				blogWriter.Write(writer);
			}
		}

	}
}
