/*
 * Packs a token's parts into one fixed-layout string and splits it again. The customer takes
 * characters 0 to 23, the reference is padded with '_' to 24 characters, the 2-character type sits
 * at 48 and the md5 runs from 50. TempToken stores that string, with an optional timeout, and
 * reads its parts back from it.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.BaseClasses;
using MongoDB.Bson;
using garsaro.shared.Attributes;

namespace garsaro.shared
{
    public static class ITokenExtensions
    {
        /// <summary>
        /// The layout holds only when customer is exactly 24 characters, reference at most 24 and
        /// type exactly 2. For example, reference "abc" is written as "abc" plus 21 underscores,
        /// and Token_reference trims it back to "abc".
        /// </summary>
        public static string TokenValue(this IToken t)
        {
            return t.customer + (t.reference.PadRight(24, '_')) + t.type + t.md5;
        }

        public static string Token_customer(string s)
        {
            return s.Substring(0, 24);
        }

        public static string Token_reference(string s)
        {
            return s.Substring(24, 24).TrimEnd(new char[] { '_' });
        }

        public static string Token_type(string s)
        {
            return s.Substring(48, 2);
        }

        public static string Token_md5(string s)
        {
            return s.Substring(50);
        }
    }

    [MongoCollectionName("ServerState")]
    public class ServerState : MongoObjectBase
    {
        public DateTime? CPHTrackerLastUpdate { get; set; }
    }
    [MongoCollectionName("TempTokens")]
    public class TempToken : MongoObjectBase, IToken
    {
        /// <summary>
        /// Null-conditional, so a null Token gives a null customer; the other parts use plain
        /// Substring calls.
        /// </summary>
        [BsonIgnore]
        public string customer => Token?.Substring(0, 24);

        [BsonIgnore]
        public string reference => Token.Substring(24, 24).TrimEnd(new char[] { '_' });

        [BsonIgnore]
        public string md5 => Token.Substring(50);

        [BsonIgnore]
        public string type => Token.Substring(48, 2);
        public string Token { get; set; }

        public DateTime? Timeout { get; set; }

        public TempToken()
        {
        }

        public TempToken(IToken t, ObjectId? id)
        {
            this.Token = t.TokenValue();
            if (id != null)
                this.Id = (ObjectId)id;
            else
                this.Id = ObjectId.GenerateNewId();
        }

        public override string ToString() => this.TokenValue();
    }
}
