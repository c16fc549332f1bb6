/*
 * Holds fixed ObjectId strings and one shared user object. GetExternalUser builds that user from
 * ExternalUserObjectId on its first call and then returns the same cached instance, so a change
 * one caller makes is seen by every later caller.
 */
using garsaro.shared.Transport;
using MongoDB.Bson;
namespace garsaro.shared.System
{
    public static class GlobalConsts
    {
        public const string ExternalDeviceObjectId = "5a5716bec958cf8d8f607c57";
        public const string ExternalUserObjectId = "5bd8154fc25520814bc52e1d";
        public const string SuperAdminUserObjectId = "369b68e76c61757261626e69";

        static User ExternalUser;
        public static User GetExternalUser()
        {
            if (ExternalUser == null)
            {
                ExternalUser = new User()
                {
                    Id = ObjectId.Parse(ExternalUserObjectId),
                    FirstName = "External",
                    LastName = "User",
                    MobilePhoneNumber = "na"
                };
            }
            return ExternalUser;
        }
    }
}
