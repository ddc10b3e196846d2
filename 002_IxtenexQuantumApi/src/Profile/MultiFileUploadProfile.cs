/*
 * AutoMapper profile with three maps into MultiFileUploadDetails and AttachmentTableType. Matching
 * member names map by convention, and ForMember sets the two members built from a converted source
 * value.
 */
using AutoMapper;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Profile
{
    public class MultiFileUploadProfile: AutoMapper.Profile
    {
        public MultiFileUploadProfile()
        {
            // SlNo is converted with ToString, so a response SlNo of 7 becomes "7" on the details.
            CreateMap<MultiFileUploadResponse, MultiFileUploadDetails>()
                .ForMember(dest => dest.SlNo, opt => opt.MapFrom(src => src.SlNo.ToString()));
            CreateMap<RepositoryResponse, MultiFileUploadDetails>();
            CreateMap<TransactionUploadResponse, AttachmentTableType>()
                .ForMember(dest => dest.FileName, opt => opt.MapFrom(src => src.Data.ToString()));
        }
    }
}
