/*
 * Describes a company and a list of companies with their total. The property names come from
 * Refit's AliasAs rather than Newtonsoft's JsonProperty, so the aliases apply where Refit writes
 * objects as form or query data. When Json.NET reads these classes it does not use AliasAs and
 * matches fields by property name, case-insensitively.
 */
using Refit;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable( false )]
    public class CompanyModel
    {
        [AliasAs( "identifier" )]
        public string Identifier { get; set; }

        [AliasAs( "ubn" )]
        public string Ubn { get; set; }

        [AliasAs( "name" )]
        public string Name { get; set; }

        [AliasAs( "address" )]
        public string Address { get; set; }

        [AliasAs( "postalCode" )]
        public string PostalCode { get; set; }

        [AliasAs( "city" )]
        public string City { get; set; }

        [AliasAs( "state" )]
        public string State { get; set; }

        [AliasAs( "country" )]
        public string Country { get; set; }

        [AliasAs( "panId" )]
        public string PanId { get; set; }
    }

    /// <summary>
    /// Pairs the company list with total; a null or missing companies field leaves Companies null
    /// rather than empty.
    /// </summary>
    [Localizable( false )]
    public class CompaniesListModel
    {
        [AliasAs( "total" )]
        public int Total { get; set; }

        [AliasAs( "companies" )]
        public List<CompanyModel> Companies { get; set; }
    }
}
