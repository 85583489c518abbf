/*
 * Finds an entity's primary key by reflection, reading each public property marked with
 * sqlite-net's PrimaryKeyAttribute. If no property is marked it yields null, and if several are
 * marked the value of the last one enumerated wins.
 */
using System.Linq;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core.Extensions
{
    public static class EntityExtensions
    {
        public static object GetPrimaryKey(this object entity)
        {
            object pk = null;

            var propertyInfos = entity.GetType().GetProperties();

            foreach (var propertyInfo in propertyInfos)
            {
                var isPrimary =
                    propertyInfo.GetCustomAttributes(true).FirstOrDefault(a => a is PrimaryKeyAttribute) != null;

                if (isPrimary)
                {
                    pk = propertyInfo.GetValue(entity);
                }
            }

            return pk;
        }
    }
}
