/*
 * Declares an empty class with no members or base type.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;

namespace garsaro.shared
{
    public class MongoObjectType
    {
    }
}
