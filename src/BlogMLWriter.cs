/*
 * Exports one blog from a Dot Text SQL Server database as BlogML by overriding InternalWriteBlog
 * of the BlogML base writer. InternalWriteBlog opens a connection and writes the blog header from
 * blog_Config. It then streams every blog_Content row of post type 1 as a post, nesting that
 * post's comments inside it. WriteStartBlog must run first because it sets RootUrl, which
 * WritePosts uses to build each post's link. Start and end element calls on the base writer are
 * paired by hand, so each nested section is closed in reverse order.
 */
namespace MiteFen
{
	using System;
	using System.Data.SqlClient;

	using BlogML;

	public class DotTextBlogMLWriter : BlogML.BlogMLWriterBase
	{
		/// <summary>
		/// The connection string and blog ID are the only inputs; RootUrl is filled in later from
		/// the database.
		/// </summary>
		public DotTextBlogMLWriter(string connectionString, int blogID)
		{
			this.ConnectionString = connectionString;
			this.BlogID = blogID;
		}

		private string m_RootUrl;

		public string RootUrl
		{
			get { return m_RootUrl; }
			set { m_RootUrl = value; }
		}
	

		/// <summary>
		/// The file to write the output to.
		/// </summary>
		private string m_FileName;
		
		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}
		
		/// <summary>
		/// The connection string used to connect to the Dot Text database.
		/// </summary>
		private string m_ConnectionString;
		
		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value; }
		}
		
		/// <summary>
		/// The ID of the blog to export.
		/// </summary>
		private int m_BlogID;
		
		public int BlogID
		{
			get { return m_BlogID; }
			set { m_BlogID = value; }
		}

		private void WriteStartBlog(SqlConnection connection)
		{
			SqlCommand blogInfo = new SqlCommand("SELECT Title, SubTitle, Host FROM blog_Config WHERE BlogID = @blogID", connection);
			blogInfo.Parameters.AddWithValue("@blogID", this.BlogID);
			SqlDataReader reader = blogInfo.ExecuteReader();
			// If no blog_Config row matches BlogID, the column reads below throw; a null Title or
			// SubTitle fails the string cast.
			reader.Read();
			
			string title = (string) reader["Title"];
			string subtitle = (string) reader["SubTitle"];
			string root = string.Format("http://{0}", reader["Host"]);
			
			this.RootUrl = root;
			
			// The reader is closed before the next command runs on the same connection, which
			// without MARS allows only one open reader.
			reader.Close();
			
			SqlCommand latestPostDate = new SqlCommand("SELECT MAX(DateAdded) FROM blog_Content WHERE BlogID = @blogID AND PostType = 1", connection);
			latestPostDate.Parameters.AddWithValue("@blogID", this.BlogID);
			
			// MAX over no matching rows returns DBNull, which the as-cast turns into null, so a
			// blog with no posts falls back to the current time.
			DateTime maxDate = latestPostDate.ExecuteScalar() as DateTime? ?? DateTime.Now;
			
			this.WriteStartBlog(title, subtitle, root, maxDate);
		}
		
		private void WritePosts(SqlConnection connection)
		{
			SqlCommand posts = new SqlCommand("SELECT ID, Active, Title, DateAdded, DateUpdated, DateAdded, [Text] FROM blog_Content WHERE BlogID = @blogID AND PostType = 1", connection);
			posts.Parameters.AddWithValue("@blogID", this.BlogID);
			
			// This reader stays open for the whole loop, so WriteComments reads through its own
			// connection instead of this one.
			SqlDataReader results = posts.ExecuteReader();
			while (results.Read())
			{
				string postID = results["ID"].ToString();
				bool approved = (bool) results["Active"];
				string title = (string) results["Title"];
				
				DateTime dateCreated = (DateTime) results["DateAdded"];
				DateTime dateModified = (DateTime) results["DateUpdated"];
				
				string postContent = (string) results["Text"];
				
				// For example, post ID 42 gives RootUrl followed by "/posts/42.aspx".
				string postUrl = string.Format("{0}/posts/{1}.aspx", this.RootUrl, postID);
				
				this.WriteStartPost(postID, title, dateCreated, dateModified, approved, postContent, postUrl, false);
				
				System.Console.WriteLine("Writing Post: {0}", postID);
				
				// Each post gets a Comments element even when it has no comments; the two
				// WriteEndElement calls close Comments and then the post.
				this.WriteStartComments();
				this.WriteComments(postID);
				this.WriteEndElement(); // end Comments
				this.WriteEndElement(); // end post
			}
		}
		
		private void WriteComments(string postID)
		{
			using (SqlConnection connection = new SqlConnection(this.ConnectionString))
			{
				connection.Open();
				
				// Only rows of post type 3 or 4 whose ParentID matches the post are read, ordered
				// by FeedBackCount.
				SqlCommand comments = new SqlCommand("SELECT ID, Active, Author, Title, TitleUrl, DateAdded, DateUpdated, DateAdded, [Text] FROM blog_Content WHERE BlogID = @blogID AND ParentID = @postID AND (PostType = 3 OR PostType = 4) ORDER BY FeedBackCount", connection);
				comments.Parameters.AddWithValue("@blogID", this.BlogID);
				comments.Parameters.AddWithValue("@postID", postID);
				
				SqlDataReader results = comments.ExecuteReader();
				while (results.Read())
				{
					string commentID = results["ID"].ToString();
					bool approved = (bool) results["Active"];

					string authorName = null;
					int authorNameOrd = results.GetOrdinal("Author");
					if (!results.IsDBNull(authorNameOrd))
					{
						authorName = (string) results["Author"];
					}
					// Null and empty authors both become the placeholder text; the comment title
					// below is handled the same way.
					authorName = authorName == null ? "No comment author." : authorName;
					authorName = authorName == string.Empty ? "No comment author." : authorName;

					string commentTitle = null;
					int titleOrd = results.GetOrdinal("Title");
					if (!results.IsDBNull(titleOrd))
					{
						commentTitle = (string) results["Title"];
					}
					commentTitle = commentTitle == null ? "No comment title." : commentTitle;
					commentTitle = commentTitle == string.Empty ? "No comment title." : commentTitle;

					// A missing TitleUrl stays null and is passed on to WriteComment as null.
					string titleLink = null;
					int linkOrd = results.GetOrdinal("TitleUrl");
					if(!results.IsDBNull(linkOrd))
					{
						titleLink = (string) results["TitleUrl"];
					}

					DateTime dateCreated = (DateTime) results["DateAdded"];
					DateTime dateModified = (DateTime) results["DateUpdated"];
	
					string postContent = (string) results["Text"];
					
					this.WriteComment(commentID, commentTitle, dateCreated, dateModified, approved, authorName, null, titleLink, postContent, false);
					
					System.Console.WriteLine("--> Writing C: {0}, {1}", commentID, commentTitle);
				}
			}
		}
			
		protected override void InternalWriteBlog()
		{
			using (SqlConnection connection = new SqlConnection(this.ConnectionString))
			{
				connection.Open();
				
				this.WriteStartBlog(connection);
				this.WriteStartPosts();
				this.WritePosts(connection);
				// Closes Posts and then Blog, matching WriteStartPosts and the start written by
				// WriteStartBlog.
				this.WriteEndElement(); // end Posts
				this.WriteEndElement(); // end Blog
			}
		}
		
		
	}
}
