/*
 * Defines service plans stored in the ServicePlans collection and the factory step that turns a
 * plan into ServiceData for a user. Each subclass overrides CreateData to build its matching data
 * type, copying the plan id, slack and, where present, period, interval and warranty length; the
 * base version throws. Names and descriptions fall back to keys derived from the class name when
 * none is set.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace garsaro.shared
{
    [MongoStrongTyped]
    public class ServicePlanOneshot : ServicePlan
    {
        /// <summary>
        /// A SuperAdmin user is recorded as ObjectId.Empty rather than by their own id.
        /// ParentServicePlan gives the new data an in-memory link back to this plan.
        /// </summary>
        public override ServiceData CreateData(User user, bool isStub)
        {
            return new ServiceDataOneshot()
            {
                DueSlackInDays = DueSlackInDays,
                UserId = user.SuperAdmin ? ObjectId.Empty : user.Id,
                IsStub = isStub,
                Id = ObjectId.GenerateNewId(),
                ParentServicePlan = this,
                ServicePlanId = Id,
            };
        }

        /// <summary>
        /// Defaults to 1 day; ServicePlanPeriodic and ServicePlanWarranty inherit it through this
        /// class.
        /// </summary>
        public int DueSlackInDays { get; set; } = 1;
    }

    [Attributes.ServicePlan()]
    [MongoStrongTyped()]
    public class ServicePlanPeriodic : ServicePlanOneshot
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ServicePlanPeriod Period { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ServicePlanIntervalType IntervalType { get; set; }


        /// <summary>
        /// StartDate is set to the current UTC time at creation; the user id rule matches the other
        /// plans.
        /// </summary>
        public override ServiceData CreateData(User user, bool isStub)
        {
            var d = new ServiceDataPeriodic()
            {
                Period = Period,
                ServicePlanId = Id,
                ParentServicePlan = this,
                StartDate = DateTime.UtcNow,
                IntervalType = IntervalType,
                DueSlackInDays = DueSlackInDays,
                IsStub = isStub
            };
            if (user.SuperAdmin)
            {
                d.UserId = ObjectId.Empty;
            }
            else
            {
                d.UserId = user.Id;
            }
            d.Id = ObjectId.GenerateNewId();
            return d;
        }
    }

    [MongoCollectionName("ServicePlans")]
    [MongoStrongTyped]
    public class ServicePlan : MongoObjectBase, IMongoObjectVersionized, IMongoExternalKeys
    {
        string _name;
        string _description;

        public ServicePlan()
        {
        }
        /// <summary>
        /// Returns MetaName while no name has been set, so an unnamed plan shows its derived key;
        /// assigning null restores that fallback.
        /// </summary>
        public string Name
        {
            get
            {
                if (this._name == null)
                    return this.MetaName;
                return this._name;
            }
            set { this._name = value; }
        }

        public string Description
        {
            get
            {
                if (this._description == null)
                    return this.MetaDescription;
                return this._description;
            }
            set { this._description = value; }
        }

        /// <summary>
        /// Done to avoid saving default names in db
        /// </summary>
        public bool IsMetaServicePlan => this._name == null;

        public DateTime CreatedDate { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CreatedBy { get; set; }

        /// <summary>
        /// Strips the 11-character "ServicePlan" prefix from the runtime type name. For example,
        /// ServicePlanWarranty gives "service.serviceplans.Warranty.name", and the base class gives
        /// "service.serviceplans..name". A subclass name shorter than 11 characters would make
        /// Substring throw.
        /// </summary>
        public string MetaName => "service.serviceplans." + GetType().Name.Substring(nameof(ServicePlan).Length) + ".name";

        public string MetaDescription => "service.serviceplans." + GetType().Name.Substring(nameof(ServicePlan).Length) + ".description";
        public long Version { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public List<string> ExternalKeys { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ExternalBag { get; set; }

        /// <summary>
        /// Subclasses must override this; the base throws for any plan type without its own
        /// factory.
        /// </summary>
        public virtual ServiceData CreateData(User user, bool isStub)
        {
            throw new Exception("Not implemented yet");
        }

        protected virtual void Initialize(CustomerContextBase ctx)
        {
        }
    }

    [MongoStrongTyped]
    public class ServicePlanWarranty : ServicePlanOneshot
    {
        public int WarrantyInMonths { get; set; }

        /// <summary>
        /// Copies slack and warranty length; the due date is then derived on the data from its
        /// PurchaseDate.
        /// </summary>
        public override ServiceData CreateData(User user, bool isStub)
        {
            return new ServiceDataWarranty()
            {
                DueSlackInDays = DueSlackInDays,
                WarrantyInMonths = WarrantyInMonths,
                UserId = user.SuperAdmin ? ObjectId.Empty : user.Id,
                IsStub = isStub,
                Id = ObjectId.GenerateNewId(),
                ParentServicePlan = this,
                ServicePlanId = Id,
            };
        }
    }

}
