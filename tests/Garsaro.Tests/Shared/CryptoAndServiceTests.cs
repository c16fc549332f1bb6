using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using garsaro.shared;
using garsaro.shared.System;
using garsaro.shared.Tools;
using MongoDB.Bson;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S12_SymmetricCrypto
    {
        static readonly byte[] Data = Encoding.UTF8.GetBytes("GarsaRo 8C:02:11");

        [Fact]
        public void S12_EncryptDecryptRoundTrips()
        {
            var salt = NanoCryptation.Salt;
            var cipher = NanoCryptation.Encrypt(Data, "pw", salt);
            Assert.NotEqual(Data, cipher);
            Assert.Equal(Data, NanoCryptation.Decrypt(cipher, "pw", salt));

            var b64 = NanoCryptation.Base64Encrypt(Data, "pw", 16, out var genSalt);
            Assert.Equal(16, genSalt.Length);
            Assert.Equal(Data, NanoCryptation.Base64Decrypt(b64, "pw", genSalt));
            Assert.Equal(Data, NanoCryptation.Base64Decrypt(NanoCryptation.Base64Encrypt(Data, "pw", salt), "pw", salt));
            Assert.ThrowsAny<CryptographicException>(() => NanoCryptation.Decrypt(cipher, "wrong", salt));
        }

        [Fact]
        public void S12_TimeSaltIsTheSameWithinItsWindow()
        {
            var t = new DateTime(2026, 12, 10, 10, 1, 0, DateTimeKind.Utc);
            Assert.Equal(NanoCryptation.TimeSalt(t), NanoCryptation.TimeSalt(t.AddMinutes(13)));
            Assert.NotEqual(NanoCryptation.TimeSalt(t), NanoCryptation.TimeSalt(t.AddMinutes(15)));
            var minutes = (long)(t - UnixTime.Epoc).TotalMinutes;
            Assert.Equal(minutes / 60 * 60, BitConverter.ToInt64(NanoCryptation.TimeSalt(t, 60), 0));
        }

        [Fact]
        public void S12_RsaPublicKeyToStringAndBack()
        {
            using var rsa = RSA.Create(1024);
            var p = rsa.ExportParameters(false);
            var back = p.RSAPublicKeyToString().ToRSAPublicKey();
            Assert.Equal(p.Exponent, back.Exponent);
            Assert.Equal(p.Modulus, back.Modulus);
        }
    }

    public class S13_AsymmetricCrypto
    {
        [Fact]
        public void S13_KeyFileEncryptSignVerify()
        {
            var file = Path.Combine(Path.GetTempPath(), "garsaro-key-" + Guid.NewGuid() + ".blob");
            try
            {
                var first = new AsymmetricCryptation();
                Assert.False(first.InitializeCrypt(file));
                var again = new AsymmetricCryptation();
                Assert.True(again.InitializeCrypt(file));
                Assert.Equal(first.PublicKey, again.PublicKey);

                var data = Encoding.UTF8.GetBytes("report");
                Assert.Equal(data, again.RSADecrypt(first.RSAEncrypt(data, again.PublicKey)));

                var sig = first.Sign(data);
                Assert.True(again.Verify(data, sig, first.PublicKey));
                Assert.True(again.Verify(data, sig, Convert.FromBase64String(first.PublicKey)));
                Assert.False(again.Verify(Encoding.UTF8.GetBytes("other"), sig, first.PublicKey));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    public class S14_ServicePlans
    {
        static readonly User Normal = new User { Id = ObjectId.GenerateNewId() };
        static readonly User Super = new User { Id = ObjectId.GenerateNewId(), SuperAdmin = true };

        [Fact]
        public void S14_CreateDataForEachPlan()
        {
            var oneshot = new ServicePlanOneshot { Id = ObjectId.GenerateNewId(), DueSlackInDays = 3 };
            var d = (ServiceDataOneshot)oneshot.CreateData(Normal, true);
            Assert.Equal(Normal.Id, d.UserId);
            Assert.Equal(oneshot.Id, d.ServicePlanId);
            Assert.Equal(3, d.DueSlackInDays);
            Assert.True(d.IsStub);
            Assert.Same(oneshot, d.ParentServicePlan);
            Assert.Equal(ObjectId.Empty, oneshot.CreateData(Super, false).UserId);

            var periodic = new ServicePlanPeriodic { Period = ServicePlanPeriod.Every3Month };
            var p = (ServiceDataPeriodic)periodic.CreateData(Super, false);
            Assert.Equal(ServicePlanPeriod.Every3Month, p.Period);
            Assert.Equal(ObjectId.Empty, p.UserId);
            Assert.Equal(Normal.Id, periodic.CreateData(Normal, false).UserId);
            Assert.NotEqual(ObjectId.Empty, p.Id);

            var w = (ServiceDataWarranty)new ServicePlanWarranty { WarrantyInMonths = 24 }.CreateData(Normal, false);
            Assert.Equal(24, w.WarrantyInMonths);
            Assert.Throws<Exception>(() => new ServicePlan().CreateData(Normal, false));
        }

        [Fact]
        public void S14_MetaNamesUntilNamed()
        {
            var plan = new ServicePlanPeriodic();
            Assert.Equal("service.serviceplans.Periodic.name", plan.Name);
            Assert.Equal("service.serviceplans.Periodic.description", plan.Description);
            Assert.True(plan.IsMetaServicePlan);
            plan.Name = "Yearly check";
            Assert.Equal("Yearly check", plan.Name);
            Assert.False(plan.IsMetaServicePlan);
            Assert.Equal("service.serviceplans.Warranty.name", new ServicePlanWarranty().MetaName);
        }

        [Fact]
        public void S14_ServiceDataChangeValidateResetDue()
        {
            var planId = ObjectId.GenerateNewId();
            var a = new ServiceDataOneshot { ServicePlanId = planId, NextScheduledServiceDate = new DateTime(2026, 1, 1, 8, 0, 0) };
            var sameDay = new ServiceDataOneshot { ServicePlanId = planId, NextScheduledServiceDate = new DateTime(2026, 1, 1, 17, 0, 0) };
            Assert.False(a.ServiceDataChanged(sameDay));
            Assert.True(a.ServiceDataChanged(new ServiceDataOneshot { ServicePlanId = planId, NextScheduledServiceDate = new DateTime(2026, 1, 2) }));
            Assert.True(a.ServiceDataChanged(new ServiceDataOneshot { ServicePlanId = ObjectId.GenerateNewId(), NextScheduledServiceDate = a.NextScheduledServiceDate }));
            Assert.False(a.ValidateChange(sameDay, true));
            Assert.True(a.ValidateChange(sameDay, false));

            var p = new ServiceDataPeriodic { ServicePlanId = planId, StartDate = new DateTime(2026, 3, 1), NextScheduledServiceDate = new DateTime(2026, 6, 1), LastLog = new ServiceLog() };
            Assert.True(p.ValidateChange(new ServiceDataPeriodic { ServicePlanId = planId, StartDate = new DateTime(2026, 3, 1, 12, 0, 0) }, true));
            Assert.False(p.ValidateChange(new ServiceDataPeriodic { ServicePlanId = planId, StartDate = new DateTime(2026, 3, 2) }, true));
            Assert.False(p.ValidateChange(new ServiceData { ServicePlanId = planId }, false));
            Assert.True(p.ServiceDataChanged(new ServiceDataPeriodic { ServicePlanId = planId, StartDate = new DateTime(2026, 3, 2) }));
            Assert.Equal(new DateTime(2026, 6, 1), p.Due);
            p.Reset();
            Assert.Null(p.LastLog);
            Assert.Equal(DateTime.MaxValue, p.Due);

            var w = new ServiceDataWarranty { WarrantyInMonths = 12, PurchaseDate = new DateTime(2025, 5, 1) };
            Assert.Equal(new DateTime(2026, 5, 1), w.Due);
            w.Due = new DateTime(2027, 1, 1);
            Assert.Equal(new DateTime(2026, 1, 1), w.PurchaseDate);
            p.Due = DateTime.MaxValue;
            Assert.Null(p.NextScheduledServiceDate);
        }

        [Fact]
        public void S14_PeriodsDateAndTimeSpanExtensions()
        {
            var d = new DateTime(2026, 1, 31);
            Assert.Equal(new DateTime(2026, 4, 30), d.AddServicePlanPeriod(ServicePlanPeriod.Every3Month));
            Assert.Equal(new DateTime(2025, 10, 31), d.AddServicePlanPeriod(ServicePlanPeriod.Every3Month, true));
            Assert.Equal(new DateTime(2036, 1, 31), d.AddServicePlanPeriod(ServicePlanPeriod.Every10Years));
            Assert.Equal(new DateTime(2026, 1, 17), d.AddServicePlanPeriod(ServicePlanPeriod.Every2Week, true));
            Assert.Equal(new DateTime(2026, 2, 1), d.AddServicePlanPeriod(ServicePlanPeriod.Daily));
            Assert.Equal(d, d.AddServicePlanPeriod((ServicePlanPeriod)99));

            Assert.True(d.DateEqual(d.AddHours(5)));
            Assert.False(((DateTime?)null).DateEqual(d));
            Assert.True(((DateTime?)null).DateEqual((DateTime?)null));
            Assert.Equal(-1, ((DateTime?)null).DateCompareTo(d));
            Assert.Equal(1, d.DateCompareTo((DateTime?)null));
            Assert.Null("not a date".TryParseDateTime());
            Assert.Equal(0, ((DateTime?)DateTime.UtcNow).TimeOffsetInSeconds());
            Assert.InRange(((DateTime?)DateTime.UtcNow.AddMinutes(-1)).TimeOffsetInSeconds(), 59, 61);

            Assert.Equal(2, TimeSpan.FromDays(731).GetYears());
            Assert.Equal(11, TimeSpan.FromDays(364).GetMonths());
        }
    }
}
