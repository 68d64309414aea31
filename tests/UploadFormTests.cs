/*
 * Runs UploadForm in a real message loop against the Wiki fixture. A button press starts the
 * upload, and a timer polls the status label so it can press again mid-run and catch the result
 * dialog. The form's final state is then checked. A second test checks ResultForm's text on its
 * own.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WikiUploader.Tests
{
	public class UploadFormTests
	{
		[Fact]
		public void StoppingAnUploadReportsThatItWasStopped()
		{
			using (new Wiki())
			using (UploadForm form = new UploadForm())
			{
				string[] names = new string[30];
				string[] sources = new string[30];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = "Page" + i;
					sources[i] = "source " + i;
				}
				Control wikiURL = form.Controls["wikiURL"];
				Control zipFilePath = form.Controls["zipFilePath"];
				wikiURL.Text = Wiki.URL;
				zipFilePath.Text = Wiki.MakeZip(Wiki.Log(names), sources);
				Button upload = (Button)form.Controls["upload"];
				Control message = form.Controls["message"];

				// Press the button, press it again once the first page is under way, then read the
				// status line when the result dialog shows, close it and then the form.
				string stopped = null;
				bool pressed = false;
				Timer timer = new Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					// A status starting with 『 means a page is under way, so this second click
					// acts as a stop.
					if (!pressed && message.Text.StartsWith("『"))
					{
						pressed = true;
						upload.PerformClick();
					}
					else if (stopped != null)
					{
						timer.Stop();
						form.Close();
					}
					// The form opens the result dialog, so the test finds it through OpenForms and
					// reads the status at that moment. The next tick closes the form because
					// stopped is set by then.
					foreach (Form open in Application.OpenForms)
					{
						if (open is ResultForm)
						{
							stopped = message.Text;
							open.Close();
							break;
						}
					}
				};
				form.Shown += delegate
				{
					upload.PerformClick();
					timer.Start();
				};
				Application.Run(form);

				Assert.Equal("アップロード作業を中断しました。", stopped);
				Assert.Equal("アップロード(&U)", upload.Text);
				Assert.True(wikiURL.Enabled && zipFilePath.Enabled);
			}
		}

		[Fact]
		public void TheResultShowsTheLogThenEachMessageOfTheError()
		{
			string log = Path.GetTempFileName();
			File.WriteAllText(log, "1\tページ\t/test/pages/1.html");
			using (ResultForm form = new ResultForm(log, new Exception("外", new Exception("内"))))
			{
				string nl = Environment.NewLine;
				// The log's text comes first, then the outer message, then the inner one, each
				// followed by a newline.
				Assert.Equal("1\tページ\t/test/pages/1.html" + nl + "外" + nl + "内" + nl, form.Controls["result"].Text);
			}
		}
	}
}
