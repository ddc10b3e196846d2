/*
 * Email payload built around a list of SendMail messages. SetValues wraps a single message holding
 * the recipients, subject, body and optional copies and files.
 */
namespace Ixtenex.Quantum.Api.Models
{
	using Microsoft.AspNetCore.Http;

	public class EmailModel
	{
		public List<SendMail> SendMail { get; set; }

		/// <summary>
		/// Omitted cc, bcc and attachments stay null rather than becoming empty lists. The lists
		/// passed in are stored by reference, not copied.
		/// </summary>
		public static EmailModel SetValues(List<string> to, string subject, string body
			, List<string> cc = null, List<string> bcc = null, List<IFormFile> attachments = null)
		{
			return new EmailModel
			{
				SendMail = new List<SendMail>
				{
					new SendMail
					{
						To = to,
						Subject = subject,
						Body = body,
						Cc = cc,
						Bcc = bcc,
						Attachments = attachments,
					}
				}
			};
		}
	}

	public class SendMail
	{
		public List<string> To { get; set; }
		public List<string> Cc { get; set; }
		public List<string> Bcc { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public List<IFormFile> Attachments { get; set; }
	}
}
