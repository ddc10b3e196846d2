using System.Data.SqlClient;
using Ixtenex.Service.Common.CommonService;

namespace Ixtenex.Service.Common.Services
{
    /// <summary>
    /// The company directory in the default database: procedures xsp_s_GetCompany (LoginName) and
    /// xsp_s_GetDatabase (EntityId).
    /// </summary>
    public interface IDefaultDbService
    {
        /// <summary>The companies (EntityId, Company) of a login name, or null when it has none.</summary>
        Task<object?> GetCompany(string userName);
        /// <summary>
        /// The database of a company. It also becomes this request's database until a token names
        /// one. An unknown company throws ArgumentException.
        /// </summary>
        Task<string> GetDatabaseName(int entityId);
    }

    public class DefaultDbService : IDefaultDbService
    {
        public const string CompanyProcedure = "xsp_s_GetCompany";
        public const string DatabaseProcedure = "xsp_s_GetDatabase";
        private readonly IDefaultEntityService _defaultEntityService;
        private readonly AuthenticationContext _authenticationContext;

        public DefaultDbService(IDefaultEntityService defaultEntityService, AuthenticationContext authenticationContext)
        {
            _defaultEntityService = defaultEntityService;
            _authenticationContext = authenticationContext;
        }

        public async Task<object?> GetCompany(string userName)
        {
            var companies = await _defaultEntityService.ExecuteAndFetchDataTable(CompanyProcedure, [new SqlParameter("@LoginName", userName)]);
            return companies?.Rows.Count > 0 ? companies : null;
        }

        public async Task<string> GetDatabaseName(int entityId)
        {
            var table = await _defaultEntityService.ExecuteAndFetchDataTable(DatabaseProcedure, [new SqlParameter("@EntityId", entityId)]);
            var database = table?.Rows.Count > 0 ? table.Rows[0][0]?.ToString() : null;
            if (string.IsNullOrEmpty(database))
                throw new ArgumentException($"Company {entityId} not found.");
            _authenticationContext.UseDatabase(database);
            return database;
        }
    }
}
