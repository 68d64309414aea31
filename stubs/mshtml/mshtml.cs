// Stand-in for Windows' COM HTML engine (mshtml), which these machines do not have.
// Only the members WikiUploader calls; the parsing is handed to HtmlAgilityPack.
using System.Collections;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace mshtml
{
	public interface IHTMLDocument2
	{
		void write(params object[] psarray);
	}

	public interface HTMLDocument
	{
		object body { get; }
		object getElementById(string v);
		IEnumerable getElementsByTagName(string v);
	}

	public class HTMLDocumentClass : HTMLDocument, IHTMLDocument2
	{
		string html = "";
		HtmlDocument document = new HtmlDocument();

		static HTMLDocumentClass()
		{
			// As in a browser, a form holds the inputs written inside it.
			HtmlNode.ElementsFlags.Remove("form");
		}

		public void write(params object[] psarray)
		{
			foreach (object text in psarray)
			{
				this.html += text;
			}
			this.document.LoadHtml(this.html);
		}

		public object body
		{
			get { return this.document.DocumentNode.SelectSingleNode("//body"); }
		}

		public object getElementById(string v)
		{
			return Wrap(this.document.GetElementbyId(v));
		}

		public IEnumerable getElementsByTagName(string v)
		{
			return ElementsByTagName(this.document.DocumentNode, v);
		}

		internal static IEnumerable ElementsByTagName(HtmlNode node, string tagName)
		{
			List<object> elements = new List<object>();
			foreach (HtmlNode element in node.Descendants(tagName.ToLowerInvariant()))
			{
				elements.Add(Wrap(element));
			}
			return elements;
		}

		/// <summary>Forms and inputs get their element classes; any other element is its node.</summary>
		internal static object Wrap(HtmlNode node)
		{
			if (node == null)
			{
				return null;
			}
			switch (node.Name)
			{
				case "form": return new HTMLFormElementClass(node);
				case "input": return new HTMLInputElementClass(node);
				default: return node;
			}
		}

		internal static string Attribute(HtmlNode node, string name)
		{
			return HtmlEntity.DeEntitize(node.GetAttributeValue(name, ""));
		}
	}

	public class HTMLFormElementClass
	{
		HtmlNode node;

		internal HTMLFormElementClass(HtmlNode node)
		{
			this.node = node;
		}

		public string action
		{
			get { return HTMLDocumentClass.Attribute(this.node, "action"); }
		}

		public IEnumerable getElementsByTagName(string v)
		{
			return HTMLDocumentClass.ElementsByTagName(this.node, v);
		}
	}

	public class HTMLInputElementClass
	{
		HtmlNode node;

		internal HTMLInputElementClass(HtmlNode node)
		{
			this.node = node;
		}

		public string name
		{
			get { return HTMLDocumentClass.Attribute(this.node, "name"); }
		}

		public string value
		{
			get { return HTMLDocumentClass.Attribute(this.node, "value"); }
		}

		/// <summary>The enclosing form, or null outside any form.</summary>
		public HTMLFormElementClass form
		{
			get
			{
				for (HtmlNode parent = this.node.ParentNode; parent != null; parent = parent.ParentNode)
				{
					if (parent.Name == "form")
					{
						return new HTMLFormElementClass(parent);
					}
				}
				return null;
			}
		}
	}
}
