// Namespaces that files of this project import but that hold no type.
namespace Ixtenex.Quantum.Api.Interfaces { }
namespace Ixtenex.Quantum.Api.Models.Constant { }
namespace Ixtenex.Quantum.Api.Models.LoanProfile { }
namespace Ixtenex.Quantum.Api.Models.Response { }
namespace Ixtenex.Quantum.Api.Models.APIRequest.Validators { }
