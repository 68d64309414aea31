/*
 * Displays the outcome of an upload run: the results file's text, when a name is given and the
 * file opens, then each message of the exception chain.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace WikiUploader
{
	public partial class ResultForm : Form
	{
		public ResultForm(string resultFileName, Exception exception)
		{
			this.InitializeComponent();

			using (StreamReader reader = String.IsNullOrEmpty(resultFileName) ? null : GetStreamReader(resultFileName))
			{
				if (reader != null)
				{
					this.result.Text = reader.ReadToEnd() + Environment.NewLine;
				}
			}

			// Walks InnerException links, one line per nested message.
			while (exception != null)
			{
				this.result.Text += exception.Message + Environment.NewLine;
				exception = exception.InnerException;
			}
		}

		private void close_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Tries up to 20 times, waiting 100 ms before each try and 1 s after each IOException,
		/// then returns null.
		/// </summary>
		private StreamReader GetStreamReader(string dataFilePath)
		{
			int count = 20;
			while (count-- > 0)
			{
				try
				{
					System.Threading.Thread.Sleep(100);
					return new StreamReader(dataFilePath);
				}
				catch (IOException)
				{
					System.Threading.Thread.Sleep(1000);
				}
			}

			return null;
		}
	}
}
