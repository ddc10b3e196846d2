/*
 * Defines AutoMapper maps that fill FileUploadDetails from either a FileUploadResponse or a
 * RepositoryResponse.
 */
using AutoMapper;
using Ixtenex.Quantum.Api.Models.UserFileUploads;
using Ixtenex.Service.Common.Models;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Profile
{
    public class FileUploadProfile: AutoMapper.Profile
    {
        public FileUploadProfile()
        {
            CreateMap<FileUploadResponse, FileUploadDetails>()
                .ForMember(dest => dest.FieldType, opt => opt.MapFrom(src => src.FieldType.ToString()));

            CreateMap<RepositoryResponse, FileUploadDetails>();
        }
    }
}
