/*
 * Bundles a customer, user, host address, user agent and superadmin flag as public fields, with no
 * persistence attributes.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;

namespace garsaro.shared
{
    public class Ticket
    {
        public Customer Customer;
        public User User;
        public string hostaddress;
        public string useragent;
        public bool superadmin;
    }
}
