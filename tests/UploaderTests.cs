/*
 * Calls WikiUploader directly on the test thread with a worker that is never run. The tests cover
 * the constructor's address check, CheckZipFile's refusals, and Upload against the Wiki fixture.
 * Upload returns the path of a result log. Each line holds the index and page name, then either
 * the page path or a failure mark.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Xunit;

namespace WikiUploader.Tests
{
	public class UploaderTests
	{
		static BackgroundWorker Worker()
		{
			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;
			return worker;
		}

		/// <summary>As uploadWorker_DoWork joins it: CheckZipFile, then Upload; the result log's lines.</summary>
		static string[] Upload(string zip)
		{
			// The address given is a page under Wiki.URL rather than the wiki root itself.
			WikiUploader uploader = new WikiUploader(Worker(), zip, Wiki.URL + "トップページ");
			uploader.CheckZipFile();
			return File.ReadAllLines(uploader.Upload());
		}

		[Fact]
		public void AWikiUrlThatIsNotAnAtWikiPageIsRefused()
		{
			Exception e = Assert.Throws<InvalidProgramException>(() => new WikiUploader(Worker(), "a.zip", "http://www.atwiki.jp/test/"));
			Assert.Equal("入力された@wikiURLは不正です。", e.Message);
		}

		[Fact]
		public void AMissingZipOrOneWithoutDownloadLogIsRefused()
		{
			WikiUploader missing = new WikiUploader(Worker(), "/nonexistent/backup.zip", Wiki.URL);
			Exception e = Assert.Throws<IOException>(() => missing.CheckZipFile());
			Assert.StartsWith("指定されたZIPファイルが見つかりません。", e.Message);

			// A null log leaves download.log out of the ZIP, while src\1.txt is still written.
			WikiUploader withoutLog = new WikiUploader(Worker(), Wiki.MakeZip(null, "text"), Wiki.URL);
			e = Assert.Throws<IOException>(() => withoutLog.CheckZipFile());
			Assert.StartsWith("指定されたZIPファイル内に@wiki情報が見つかりませんでした。", e.Message);
		}

		[Fact]
		public void EachPageIsCreatedWithItsSource()
		{
			using (new Wiki())
			{
				// Two good rows are followed by a whitespace-only line and a three-field row. The
				// two-line result shows that both of those are skipped.
				string log = Wiki.Log("ページ あ&い", "Second") + "\n  \nx\tshort\trow\n";
				string[] result = Upload(Wiki.MakeZip(log, "* 見出し\n本文 100%", "second source"));

				Assert.Equal(2, result.Length);
				WebClient client = new WebClient();
				client.Encoding = System.Text.Encoding.UTF8;
				string[] first = result[0].Split('\t');
				Assert.Equal(new[] { "1", "ページ あ&い" }, new[] { first[0], first[1] });
				// The result keeps only the path, so the host is put back. WebClient reaches the
				// page through the default proxy that the fixture set.
				Assert.Equal("* 見出し\n本文 100%", client.DownloadString("http://www1.atwiki.jp" + first[2]));
				string[] second = result[1].Split('\t');
				Assert.Equal(new[] { "2", "Second" }, new[] { second[0], second[1] });
				Assert.Equal("second source", client.DownloadString("http://www1.atwiki.jp" + second[2]));
			}
		}

		[Fact]
		public void APageThatIsAlreadyThereFails()
		{
			using (new Wiki())
			{
				// The server refuses a second page with the same name, so row 2 carries the
				// failure mark instead of a path.
				string[] result = Upload(Wiki.MakeZip(Wiki.Log("Same", "Same"), "first", "second"));

				Assert.StartsWith("1\tSame\t/test/pages/", result[0]);
				Assert.Equal("2\tSame\t 失敗", result[1]);
			}
		}
	}
}
