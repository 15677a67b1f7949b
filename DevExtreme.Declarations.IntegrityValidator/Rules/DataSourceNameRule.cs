/*
 * Reports members with a data source type whose name is not exactly dataSource.
 */
using System;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.IntegrityValidator.Rules {
    public class DataSourceNameRule {
        private const string VALID_NAME = "dataSource";

        public static void Validate(HierarchicalMember member) {
            var owners = member.GetOwnersAndSelf();
            // A sequence of one holds only the member itself, so top-level members are skipped.
            if(owners.Count() == 1) {
                return;
            }
            // Members whose first owners-and-self entry is DataSourceOptions are exempt.
            if(owners.First().InternalName == "DataSourceOptions") {
                return;
            }

            // The comparison is case-sensitive, so a data source property named DataSource is
            // reported.
            if(DataTypes.HasDataSourceType(member.ActualTypes) && member.InternalName != VALID_NAME) {
                var error = $"{member.GetFullName(".")} should have name 'dataSource'";
                Log.Error("DataSource props have invalid name:\n" + error);
            }
        }
    }
}
