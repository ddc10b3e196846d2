/*
 * Excel column mapping plus upload result types. FileUploadResults holds a message, an ErrorType
 * and a list of FileUploadDetails entries, each with a field type, output id and output message.
 */
using Ixtenex.Service.Common.Enums;

namespace Ixtenex.Quantum.Api.Models
{
	public class ExcelFieldMap
	{
		public string sTblCol { get; set; }
		public string sExlCol { get; set; }
		public int iSection { get; set; }
	}
}

namespace Ixtenex.Quantum.Api.Models.UserFileUploads
{
	public class FileUploadDetails
	{
		public string FieldType { get; set; }
		public int OutputId { get; set; }
		public string OutputMessage { get; set; }
	}

	public class FileUploadResults
	{
		public string Message { get; set; }
		public ErrorType ErrorType { get; set; }
		public List<FileUploadDetails> Result { get; set; }
	}
}
