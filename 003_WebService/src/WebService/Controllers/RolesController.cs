/*
 * Exposes role lookups, role membership checks, and the creation and removal of roles for users
 * and admin users. Each action creates a new DataLayer.Roles and passes its arguments straight
 * through, with small guards only on the post actions.
 */
using Models;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
	public class RolesController : ApiController
	{
		#region Get...
		public List<Role> GetRoles()
		{
			string getOnlyForGroup = string.Empty;
			// Without a type parameter, an empty string is passed, not null.
			if (HttpContext.Current.Request.QueryString["type"] != null)
				getOnlyForGroup = HttpContext.Current.Request.QueryString["type"];

			List<Role> roles = new DataLayer.Roles().getRoles(getOnlyForGroup);
			if (roles.Count == 0)
			{
				List<Role> emptyRoles = new List<Role> { };
				return emptyRoles;
			}
			else
			{
				return roles;
			}
		}

		public List<Role> GetRolesForUser(int userID)
		{
			List<Role> userRoles = new DataLayer.Roles().getRolesForUser(userID);
			if (userRoles.Count == 0)
			{
				List<Role> emptyRoles = new List<Role> { };
				return emptyRoles;
			}
			else
			{
				return userRoles;
			}
		}

		public List<Role> GetRolesForAdminUser(int adminUserID)
		{
			List<Role> adminUserRoles = new DataLayer.Roles().getRolesForAdminUser(adminUserID);
			if (adminUserRoles.Count == 0)
			{
				List<Role> emptyRoles = new List<Role> { };
				return emptyRoles;
			}
			else
			{
				return adminUserRoles;
			}
		}

		public bool GetRoleExistance(string rolename)
		{
			return new DataLayer.Roles().doesRoleExists(rolename);
		}

		public bool GetIsUserInRole(string rolename, int userID)
		{
			return new DataLayer.Roles().isUserInRole(rolename, userID);
		}

		public bool GetIsAdminUserInRole(string rolename, int adminUserID)
		{
			return new DataLayer.Roles().isAdminUserInRole(rolename, adminUserID);
		}
		#endregion

		#region Post...
		/// <summary>
		/// A null role skips the data layer and returns null. Otherwise the caller gets whatever
		/// createRole returns.
		/// </summary>
		public int? PostRole(Role role)
		{
			if (role != null)
			{
				return new DataLayer.Roles().createRole(role);
			}
			return null;
		}

		public bool PostUserInRole(int userID, int roleID)
		{
			int numAffectedRecords = 0;
			// A zero id skips the insert and returns false. True means at least one record was
			// affected.
			if (userID != 0 && roleID != 0)
			{
				numAffectedRecords = new DataLayer.Roles().addUserToRole(userID, roleID);
			}
			return (numAffectedRecords > 0);
		}

		public bool PostAdminUserInRole(int adminUserID, int roleID)
		{
			int numAffectedRecords = 0;
			if (adminUserID != 0 && roleID != 0)
			{
				numAffectedRecords = new DataLayer.Roles().addAdminUserToRole(adminUserID, roleID);
			}
			return (numAffectedRecords > 0);
		}
		#endregion

		#region Delete...
		public bool DeleteRole(string rolename, bool deleteOnlyIfRoleIsEmpty)
		{
			// Only a negative result gives false. A result of 0, meaning nothing was removed,
			// still returns true, and the same rule applies to both delete methods below.
			return (new DataLayer.Roles().deleteRole(rolename, deleteOnlyIfRoleIsEmpty) >= 0);
		}

		public bool DeleteUserFromRole(string rolename, int userID)
		{
			return (new DataLayer.Roles().deleteUserFromRole(rolename, userID) >= 0);
		}

		public bool DeleteAdminUserFromRole(string rolename, int adminUserID)
		{
			return (new DataLayer.Roles().deleteAdminUserFromRole(rolename, adminUserID) >= 0);
		}
		#endregion
	}
}
