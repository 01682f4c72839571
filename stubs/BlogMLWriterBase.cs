// Stand-in for the BlogML library's writer base, which no package registry serves: only the members
// that MiteFen calls, writing a BlogML 2.0 document through an XmlWriter.
namespace BlogML
{
	using System;
	using System.Text;
	using System.Xml;

	public abstract class BlogMLWriterBase
	{
		private const string BlogMLNamespace = "http://www.blogml.com/2006/09/BlogML";

		private XmlWriter m_Writer;

		public void Write(XmlWriter writer)
		{
			this.m_Writer = writer;
			writer.WriteStartDocument();
			this.InternalWriteBlog();
			writer.WriteEndDocument();
		}

		protected abstract void InternalWriteBlog();

		protected void WriteStartBlog(string title, string subTitle, string rootUrl, DateTime dateCreated)
		{
			this.m_Writer.WriteStartElement("blog", BlogMLNamespace);
			this.WriteAttribute("root-url", rootUrl);
			this.WriteAttribute("date-created", dateCreated.ToString("s"));
			this.WriteContent("title", title, false);
			this.WriteContent("sub-title", subTitle, false);
		}

		protected void WriteStartPosts()
		{
			this.m_Writer.WriteStartElement("posts", BlogMLNamespace);
		}

		protected void WriteStartComments()
		{
			this.m_Writer.WriteStartElement("comments", BlogMLNamespace);
		}

		protected void WriteStartPost(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string content, string postUrl, bool base64)
		{
			this.WriteStartItem("post", id, dateCreated, dateModified, approved);
			this.WriteAttribute("post-url", postUrl);
			this.WriteContent("title", title, false);
			this.WriteContent("content", content, base64);
		}

		protected void WriteComment(string id, string title, DateTime dateCreated, DateTime dateModified, bool approved, string userName, string userEmail, string userUrl, string content, bool base64)
		{
			this.WriteStartItem("comment", id, dateCreated, dateModified, approved);
			this.WriteAttribute("user-name", userName);
			this.WriteAttribute("user-email", userEmail);
			this.WriteAttribute("user-url", userUrl);
			this.WriteContent("title", title, false);
			this.WriteContent("content", content, base64);
			this.WriteEndElement();
		}

		protected void WriteEndElement()
		{
			this.m_Writer.WriteEndElement();
		}

		private void WriteStartItem(string name, string id, DateTime dateCreated, DateTime dateModified, bool approved)
		{
			this.m_Writer.WriteStartElement(name, BlogMLNamespace);
			this.WriteAttribute("id", id);
			this.WriteAttribute("date-created", dateCreated.ToString("s"));
			this.WriteAttribute("date-modified", dateModified.ToString("s"));
			this.WriteAttribute("approved", approved ? "true" : "false");
		}

		private void WriteAttribute(string name, string value)
		{
			if (value != null)
			{
				this.m_Writer.WriteAttributeString(name, value);
			}
		}

		private void WriteContent(string name, string text, bool base64)
		{
			this.m_Writer.WriteStartElement(name, BlogMLNamespace);
			if (base64)
			{
				this.m_Writer.WriteAttributeString("type", "base64");
				text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
			}
			this.m_Writer.WriteString(text);
			this.m_Writer.WriteEndElement();
		}
	}
}
