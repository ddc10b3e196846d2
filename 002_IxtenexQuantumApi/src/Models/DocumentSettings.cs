/*
 * File path, template and URL settings. Every member is required, so an object initializer that
 * leaves any one out fails to compile.
 */
namespace Ixtenex.Quantum.Api.Models
{
	public class DocumentSettings
	{
		public required string UserFilePath { get; set; }
        public required string GetUserFilePath { get; set; }
        public required string EmailTemplate { get; set; }
        public required string PWDResetUrl { get; set; }
        public required string ResourcePath { get; set; }
        public required string DocumentPath { get; set; }
        public required string GetDocumentPath { get; set; }
	}
}
