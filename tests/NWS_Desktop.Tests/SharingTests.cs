using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Cloud.Firestore;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class SharingTests
    {
        private const string CongregationId = "ABCDEFGHJK1234567";

        private static CongregationDataViewModel Device(string transferKey)
        {
            var data = TestCongregation.Create();
            data.Congregation = new Congregation { ID = CongregationId, Name = "Riverside" };
            data.Config = new AppConfigurationData { WebAppKey = "web-app-key" };
            data.Settings.TransferKey = transferKey;
            return data;
        }

        [Fact]
        public async Task A_log_shared_by_one_device_is_read_by_another_of_the_same_congregation()
        {
            FirestoreDb store = FirestoreDb.Create("sharing-" + System.Guid.NewGuid().ToString("N"));
            var sent = new List<ServerLog> { new ServerLog { DataType = DataTypes.Person, LogText = "Anna Berg changed", PersonAndVersion = "Ben 1.0" } };

            await ServerLogSync.SaveSharedLogs(Device("transfer-key"), store, sent);
            var (status, _, received) = await ServerLogSync.LoadSharedLogs(Device("transfer-key"), store, DataTypes.Person);

            Assert.Equal(SharingStatusTypes.Connected, status);
            Assert.Equal("Anna Berg changed", received.Single().LogText);
        }

        [Fact]
        public async Task A_device_with_another_transfer_key_reads_nothing()
        {
            FirestoreDb store = FirestoreDb.Create("sharing-" + System.Guid.NewGuid().ToString("N"));
            var sent = new List<ServerLog> { new ServerLog { DataType = DataTypes.Person, LogText = "Anna Berg changed" } };

            await ServerLogSync.SaveSharedLogs(Device("transfer-key"), store, sent);
            var (_, _, received) = await ServerLogSync.LoadSharedLogs(Device("other-key"), store, DataTypes.Person);

            Assert.Empty(received);
        }
    }
}
