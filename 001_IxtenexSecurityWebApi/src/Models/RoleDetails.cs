/*
 * RoleDetails gathers everything saved for one role: id, name, profile id, per-master rights rows,
 * a single set of transaction-right limits, and two lists of menu actions to add or exclude.
 * RoleService.UpsertRole takes these same pieces as separate arguments, passing the master rows
 * and menu lists as optional lists. The TableType classes have flat properties of int and bool.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ixtenex.Security.WebApi.Models;

public class RoleDetails
{
    public int roleId { get; set; }
    public string? roleName { get; set; }
    public string? profileId { get; set; }
    public List<RolesMastersTableType>? rolesMasters { get; [param: AllowNull] set; }
    public RoleTransRightsTableType? roleTransRights { get; set; }
    public List<SelectedMenuActionTableType>? menuActionAddition { get; set; }
    public List<SelectedMenuActionTableType>? menuActionExclusion { get; set; }

}
/// <summary>
/// One rights row per master type and tag, with separate flags for master, transaction, report and
/// view access.
/// </summary>
public class RolesMastersTableType
{
    public int iMasterTypeId { get; set; }
    public int iTagId { get; set; }
    public bool bMaster { get; set; }
    public bool bTransaction { get; set; }
    public bool bReport { get; set; }
    public bool bView { get; set; }
}

public class RoleTransRightsTableType
{
    public int iCannotAddAfter { get; set; }
    public int iCannotEditAfter { get; set; }
    public int iCannotEditAfterDaysOfMon { get; set; }
    public bool bCannotAddFutureTrans { get; set; }
    public int iBudgetLimitWarn { get; set; }
    public int iCrLimitWarn { get; set; }
    public int iNegativeStkChk { get; set; }
    public int iNegativeCashChk { get; set; }
    public bool bAllowBillWiseAcc { get; set; }
    public int iCannotAddPrevEntries { get; set; }
    public bool bNoCustomize { get; set; }
    public int iCantPrintAfterValue { get; set; }
    public int iCantPrintAfterOption { get; set; }
    public int iCantRePrintAfterValue { get; set; }
    public int iCantRePrintAfterOption { get; set; }

}

/// <summary>
/// A menu id paired with an action id, used for both added and excluded actions.
/// </summary>
public class SelectedMenuActionTableType
{
    public int iMenu { get; set; }
    public int iAction { get; set; }
}
