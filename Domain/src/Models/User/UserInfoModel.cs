using System;
using System.Collections.Generic;
using Domain.Entities;
using Domain.Entities.Membership;
using Domain.Models.Permission;
using Domain.Models.Tenant;

namespace Domain.Models.User{
    
    /// <summary>
    /// Serializable so the whole user snapshot, with its tenant and permission lists, can be stored
    /// and restored as one object.
    /// </summary>
    [Serializable]
    public class UserInfoModel{
        public UserInfoModel(){}
        public int Id{get;set;}
        /// <summary>
        /// sub is the id from the JWT. This is a claim added at the time of authentication.
        /// </summary>
        public string? SubId{get;set;}
        public string? FirstName{get;set;}
        public string?  LastName{get;set;}
        public bool IsSuperuser{get;set;}
        /// <summary>
        /// Both lists start empty rather than null, so callers can iterate them without a null
        /// check.
        /// </summary>
        public List<TenantSelectModel> Tenants{get;set;} = new List<TenantSelectModel>();
        public List<UserPermissionModel> Permissions{get;set;} = new List<UserPermissionModel>();
        /// <summary>
        /// Null when no tenant has been chosen.
        /// </summary>
        public TenantSelectModel? CurrentTenant{get;set;}
        public int? SignatureId{get;set;}
    }
}
