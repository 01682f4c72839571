/*
 * Each test builds a new SQLite database from the dottext.sql schema, inserts one blog_Config row
 * for blog 1 and the given blog_Content rows, exports blog 1 with DotTextBlogMLWriter through an
 * XmlTextWriter, and parses the result back with LINQ to XML. The assertions then read the BlogML
 * elements and attributes by their namespace.
 */
namespace MiteFen.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;

	using Microsoft.Data.Sqlite;
	using Xunit;

	public class ExportTests
	{
		/// <summary>
		/// Every lookup is qualified with this namespace, so it must match the one the writer
		/// emits, or Element returns null.
		/// </summary>
		private static readonly XNamespace BlogML = "http://www.blogml.com/2006/09/BlogML";

		// Makes a database from stubs/dottext.sql with blog 1 and the given blog_Content rows, and exports blog 1 as Program.Main does.
		private static XElement Export(string rows)
		{
			// A new GUID file name gives each call an empty database, so the two tests share no
			// rows.
			string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
			using (SqliteConnection connection = new SqliteConnection(connectionString))
			{
				connection.Open();
				string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dottext.sql"));
				// The schema and the inserts run as one command. This means rows must be complete
				// VALUES tuples ending in a semicolon.
				new SqliteCommand(schema + "INSERT INTO blog_Config VALUES (1, 'Mite', 'Notes', 'example.org'); INSERT INTO blog_Content VALUES " + rows, connection).ExecuteNonQuery();
			}
			StringWriter output = new StringWriter();
			// The writer is disposed before the output is read, so every end tag has been written.
			using (XmlTextWriter writer = new XmlTextWriter(output))
			{
				new DotTextBlogMLWriter(connectionString, 1).Write(writer);
			}
			return XDocument.Parse(output.ToString()).Root;
		}

		[Fact]
		public void ExportsTheBlogItsPostsAndTheirComments()
		{
			// Row 5 belongs to blog 2 and row 6 has type 2, so neither should appear. Rows 3 and 4
			// are comments whose fourth value, 1, points at post 1.
			XElement blog = Export(
				"(1, 1, 1, -1, 1, 'me', 'First', NULL, '2026-01-01 10:00:00', '2026-01-02 10:00:00', '<p>a &amp; b</p>', 0)," +
				"(2, 1, 1, -1, 0, 'me', 'Second', NULL, '2026-02-01 10:00:00', '2026-02-01 10:00:00', 'two', 0)," +
				"(3, 1, 3, 1, 1, 'Ann', 'Later', 'http://ann.org', '2026-01-03 10:00:00', '2026-01-03 10:00:00', 'c3', 2)," +
				"(4, 1, 4, 1, 1, 'Bob', 'Sooner', 'http://bob.org', '2026-01-04 10:00:00', '2026-01-04 10:00:00', 'c4', 1)," +
				"(5, 2, 1, -1, 1, 'me', 'Other blog', NULL, '2026-03-01 10:00:00', '2026-03-01 10:00:00', 'x', 0)," +
				"(6, 1, 2, -1, 1, 'me', 'Other type', NULL, '2026-04-01 10:00:00', '2026-04-01 10:00:00', 'x', 0);");

			// The expected date-created is row 2's date. Rows 5 and 6 are later, so this also
			// checks that they are left out.
			Assert.Equal("Mite|Notes|http://example.org|2026-02-01T10:00:00", string.Join("|", (string) blog.Element(BlogML + "title"), (string) blog.Element(BlogML + "sub-title"), (string) blog.Attribute("root-url"), (string) blog.Attribute("date-created")));
			XElement[] posts = blog.Element(BlogML + "posts").Elements().ToArray();
			Assert.Equal(
				new[] { "1 First <p>a &amp; b</p> true http://example.org/posts/1.aspx", "2 Second two false http://example.org/posts/2.aspx" },
				posts.Select(post => string.Join(" ", (string) post.Attribute("id"), (string) post.Element(BlogML + "title"), (string) post.Element(BlogML + "content"), (string) post.Attribute("approved"), (string) post.Attribute("post-url"))));
			// This value comes from the tenth column of row 1, not from the ninth.
			Assert.Equal("2026-01-02T10:00:00", (string) posts[0].Attribute("date-modified"));
			// Comment 4 comes first even though its id and date are both higher than comment 3's.
			Assert.Equal(
				new[] { "4 Sooner Bob http://bob.org c4", "3 Later Ann http://ann.org c3" },
				posts[0].Element(BlogML + "comments").Elements().Select(comment => string.Join(" ", (string) comment.Attribute("id"), (string) comment.Element(BlogML + "title"), (string) comment.Attribute("user-name"), (string) comment.Attribute("user-url"), (string) comment.Element(BlogML + "content"))));
			// A post with no comments still gets an empty comments element; otherwise Element
			// returns null and this line throws.
			Assert.Empty(posts[1].Element(BlogML + "comments").Elements());
			Assert.Empty(Export("(1, 2, 1, -1, 1, 'me', 'Other blog', NULL, '2026-03-01 10:00:00', '2026-03-01 10:00:00', 'x', 0);").Element(BlogML + "posts").Elements());
		}

		[Fact]
		public void CommentWithoutAuthorOrTitleGetsTheDefaults()
		{
			// These rows cover both a null and an empty author and title.
			XElement blog = Export(
				"(1, 1, 1, -1, 1, 'me', 'First', NULL, '2026-01-01 10:00:00', '2026-01-01 10:00:00', 'one', 0)," +
				"(2, 1, 3, 1, 1, NULL, '', NULL, '2026-01-02 10:00:00', '2026-01-02 10:00:00', 'c2', 1)," +
				"(3, 1, 3, 1, 1, '', NULL, NULL, '2026-01-03 10:00:00', '2026-01-03 10:00:00', 'c3', 2);");

			foreach (XElement comment in blog.Descendants(BlogML + "comment"))
			{
				Assert.Equal("No comment author.", (string) comment.Attribute("user-name"));
				Assert.Equal("No comment title.", (string) comment.Element(BlogML + "title"));
				// A null URL leaves the attribute out instead of writing it empty.
				Assert.Null(comment.Attribute("user-url"));
			}
			// The count shows the loop above checked both comments and did not pass on zero.
			Assert.Equal(2, blog.Descendants(BlogML + "comment").Count());
		}
	}
}
