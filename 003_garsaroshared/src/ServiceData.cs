/*
 * Models the service state kept in a Reference's ServiceData list, with subclasses for one-shot,
 * warranty and periodic plans. ServiceDataChanged tells whether an edit alters the schedule.
 * ValidateChange tells whether an edit is allowed, given whether a service was performed. Each
 * subclass narrows these checks and then defers to its base.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.Tools;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace garsaro.shared
{
    [MongoStrongTyped]
    public class ServiceData : MongoSubObjectBase, IMongoExternalKeys
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ServicePlanId { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        public ServiceLog LastLog { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public List<string> ExternalKeys { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ExternalBag { get; set; }

        /// <summary>
        /// IsStub and ParentServicePlan are not stored, so only ServicePlanId links the data to its
        /// plan in the database.
        /// </summary>
        [BsonIgnore]
        public bool IsStub { get; set; }
        [BsonIgnore]
        public ServicePlan ParentServicePlan { get; set; }

        public virtual void Reset()
        {
            LastLog = null;
        }

        public virtual bool ServiceDataChanged(ServiceData data)
        {
            return ServicePlanId != data.ServicePlanId;
        }

        /// <summary>
        /// When a service was performed, the plan id must stay the same; otherwise any edit passes.
        /// </summary>
        public virtual bool ValidateChange(ServiceData data, bool serviceWasPerformed)
        {
            return !serviceWasPerformed || data.ServicePlanId == ServicePlanId;
        }
    }

    public abstract class ServiceDataWithDue : ServiceData
    {
        public int DueSlackInDays { get; set; }

        /// <summary>
        /// Due is the non-nullable view. A null next date reads as DateTime.MaxValue, which is
        /// later than any real date, and assigning MaxValue stores null, so the two values map back
        /// and forth.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [BsonIgnore]
        public DateTime Due
        {
            get { return this.NextScheduledServiceDate ?? DateTime.MaxValue; }
            set {
                if (value == DateTime.MaxValue)
                    this.NextScheduledServiceDate = null;
                else
                    this.NextScheduledServiceDate = value;
            }
        }
        public abstract DateTime? NextScheduledServiceDate { get; set; }

        /// <summary>
        /// A different slack counts as a change only when the other data also has a due date; in
        /// every case the plan id check still applies.
        /// </summary>
        public override bool ServiceDataChanged(ServiceData data)
        {
            var d = data as ServiceDataWithDue;
            if (d != null)
                return this.DueSlackInDays != d.DueSlackInDays || base.ServiceDataChanged(data);
            return base.ServiceDataChanged(data);
        }

        /// <summary>
        /// Data without a due date is rejected before the plan id rule is checked.
        /// </summary>
        public override bool ValidateChange(ServiceData data, bool serviceWasPerformed)
        {
            if (!(data is ServiceDataWithDue))
                return false;
            return base.ValidateChange(data, serviceWasPerformed);

        }
    }
    [MongoStrongTyped]
    public class ServiceDataOneshot : ServiceDataWithDue
    {
        DateTime? _nextScheduledServiceDate;

        public override DateTime? NextScheduledServiceDate
        {
            get { return this._nextScheduledServiceDate; }
            set { this._nextScheduledServiceDate = value; }
        }

        /// <summary>
        /// The dates count as changed when they differ, unless both are set and DateEqual. For
        /// example, null against a set date is a change, while two set dates that DateEqual are
        /// not; slack and plan id are then still checked.
        /// </summary>
        public override bool ServiceDataChanged(ServiceData data)
        {
            if (data is ServiceDataOneshot d)
            {
                if (this.NextScheduledServiceDate != d.NextScheduledServiceDate && !(this.NextScheduledServiceDate != null && d.NextScheduledServiceDate != null && ((DateTime)this.NextScheduledServiceDate).DateEqual((DateTime)d.NextScheduledServiceDate)))
                    return true;
            }
            else
                return base.ServiceDataChanged(data);

            return base.ServiceDataChanged(data);
        }
        /// <summary>
        /// Allowed only when no service was performed; the base classes' type and plan id checks
        /// are not applied.
        /// </summary>
        public override bool ValidateChange(ServiceData data, bool serviceWasPerformed)
        {
            return !serviceWasPerformed;
        }
    }
    [MongoStrongTyped]
    public class ServiceDataWarranty : ServiceDataWithDue
    {
        public DateTime PurchaseDate { get; set; }

        public int WarrantyInMonths { get; set; }

        /// <summary>
        /// The date is derived as PurchaseDate plus WarrantyInMonths. Setting it moves PurchaseDate
        /// back by that many months; for example, with 24 months PurchaseDate lands 24 months
        /// before the new date. Null is ignored, so the getter always yields a date.
        /// </summary>
        public override DateTime? NextScheduledServiceDate
        {
            get { return this.PurchaseDate.AddMonths(this.WarrantyInMonths); }
            set
            {
                if (value != null)
                    this.PurchaseDate = ((DateTime)value).AddMonths(this.WarrantyInMonths * -1);
            }
        }

        public override void Reset()
        {
            base.Reset();
            this.NextScheduledServiceDate = null;
        }
        public override bool ValidateChange(ServiceData data, bool serviceWasPerformed)
        {
            return base.ValidateChange(data, serviceWasPerformed);
        }
    }
    [MongoStrongTyped]
    public class ServiceDataPeriodic : ServiceDataWithDue
    {
        DateTime? _nextScheduledServiceDate;


        /// <summary>
        /// Defaults to Every12Month until it is set, for example by ServicePlanPeriodic.CreateData
        /// copying the plan's period.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ServicePlanPeriod Period { get; set; } = ServicePlanPeriod.Every12Month;

        public DateTime? StartDate { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ServicePlanIntervalType IntervalType { get; set; }

        public override DateTime? NextScheduledServiceDate
        {
            get { return this._nextScheduledServiceDate; }
            set { this._nextScheduledServiceDate = value; }
        }

        public DateTime? LastServiceDate { get; set; }

        public override void Reset()
        {
            base.Reset();
            this.NextScheduledServiceDate = null;
        }

        /// <summary>
        /// StartDate is compared with DateEqual. Together with slack and plan id, that decides a
        /// change; Period and IntervalType are not compared.
        /// </summary>
        public override bool ServiceDataChanged(ServiceData data)
        {
            var d = data as ServiceDataPeriodic;
            if (d != null)
                return !this.StartDate.DateEqual(d.StartDate) || base.ServiceDataChanged(data);
            else
                return base.ServiceDataChanged(data);
        }

        /// <summary>
        /// If a service was performed, StartDate must also DateEqual the other's StartDate. When
        /// data is not periodic, s is null and the comparison is made against null.
        /// </summary>
        public override bool ValidateChange(ServiceData data, bool serviceWasPerformed)
        {
            var s = data as ServiceDataPeriodic;
            var valid = base.ValidateChange(data, serviceWasPerformed);
            if (serviceWasPerformed)
                valid = valid && this.StartDate.DateEqual(s?.StartDate);
            return valid;
        }
    }
}
