/*
 * Holds permission and module names as strings and answers whether given Permissions enum values
 * are present, by comparing each value's enum name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using BradaRio.Enums;
using ReactiveUI;

namespace BradaRio.Models
{
    public class SecurityPageModel
    {
        public List<string> Permissions { get; set; }

        public List<string> Modules { get; set; }

        public SecurityPageModel()
        {
            Permissions = new List<string>();
            Modules = new List<string>();
        }

        public bool ContainsPermission(Permissions permission)
        {
            return Permissions.Contains(permission.ToString());
        }

        public bool ContainsOneOfPermission(params Permissions[] permissions)
        {
            // True if any given permission is listed; an empty argument list gives false.
            return permissions.Any(permission => Permissions.Contains(permission.ToString()));
        }
    }
}
