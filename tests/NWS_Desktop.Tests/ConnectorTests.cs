using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Google.Cloud.Firestore;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ConnectorTests
    {
        private const SharingRegion Region = SharingRegion.Europe;

        /// <summary>
        /// A congregation's coordinator enables sharing: the service keeps the verification code in the store's
        /// verification document (in place of the mail), the code gives the congregation's key, the key opens a session.
        /// </summary>
        private static async Task<PublicSpeakerSharingService> SignIn(string congregationID, string name)
        {
            var data = new CongregationDataViewModel();
            data.Congregation = new Congregation { ID = congregationID, Name = name };
            var sharing = new PublicSpeakerSharingService(data, Region);
            string verificationID = await sharing.RequestVerificationCodeAsync("Anna Berg", "anna@example.org", default);
            var mail = await FirestoreDb.Create("public-speaker-sharing-" + (int)Region).Collection("publicSpeakerSharingVerifications").Document(verificationID).GetSnapshotAsync();
            string key = await sharing.VerifyAuthenticationCode(verificationID, mail.GetValue<string>("code"), default);
            await sharing.SignInAsync(key, default);
            return sharing;
        }

        [Fact]
        public async Task Speakers_one_congregation_shares_in_its_circuit_are_read_by_another_and_their_changes_follow()
        {
            string hillside = EncryptionHelper.Sha256Hex("1000101"), riverside = EncryptionHelper.Sha256Hex("1000102");
            var sharingA = await SignIn("1000101", "Hillside");
            var sharingB = await SignIn("1000102", "Riverside");
            await sharingA.AddCircuit("DK-7", "Circuit 7", "DK", "", default);
            await sharingB.SelectCircuitAsync("DK-7", CircuitSharedTypes.Guest, default);
            await sharingA.SetMembershipStatusAsync("DK-7", riverside, CircuitSharedCongregationStatuses.Approved);
            Assert.True(await sharingB.SaveCongregationAsync(new PublicSpeakerCongregation { ID = riverside, Name = "Riverside" }, new List<Person>()));

            var speaker = new Person { ID = 7, CongregationID = hillside, FirstName = "Carl", LastName = "Dahl", UseForPublicTalksAway = true };
            await sharingA.SaveCongregationAsync(new PublicSpeakerCongregation { ID = hillside, Name = "Hillside" }, new List<Person> { speaker });

            var received = Channel.CreateUnbounded<(DocumentChange.Type, JObject)>();
            var queries = sharingB.BuildSharingQueries(new Dictionary<(PublicSpeakerSharingCollectionTypes, string), Timestamp>(), out _);
            sharingB.StartListening(queries, async (collection, snapshot) =>
            {
                foreach (var change in snapshot.Changes.Where(c => collection == PublicSpeakerSharingCollectionTypes.Private && c.Document.Id == hillside))
                    received.Writer.TryWrite((change.ChangeType, await sharingB.ReadDocumentJsonAsync(collection, change.Document, default, true)));
            }, (collection, ex) => received.Writer.TryComplete(ex), default);

            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var (added, shared) = await received.Reader.ReadAsync(timeout.Token);
            Assert.Equal(DocumentChange.Type.Added, added);
            Assert.Equal("Hillside", shared[StringResolver.GetString(-280969035)].ToObject<PublicSpeakerCongregation>().Name);
            Assert.Equal("Carl Dahl", shared[StringResolver.GetString(-281014815)].ToObject<List<Person>>().Single().FullName);

            speaker.LastName = "Dahlberg";
            await sharingA.SaveCongregationAsync(new PublicSpeakerCongregation { ID = hillside, Name = "Hillside" }, new List<Person> { speaker });

            var (modified, changed) = await received.Reader.ReadAsync(timeout.Token);
            await sharingB.DisposeAsync();
            Assert.Equal(DocumentChange.Type.Modified, modified);
            Assert.Equal("Carl Dahlberg", changed[StringResolver.GetString(-281014815)].ToObject<List<Person>>().Single().FullName);
        }
    }
}
