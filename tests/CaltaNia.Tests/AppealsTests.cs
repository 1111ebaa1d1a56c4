/*
 * Drive the appeals screen the way a user would, through a fresh Harness for each test. Each test
 * signs in, reaches the tab through the "Ещё" menu, and checks two things: the screen text that
 * taps and typing produce, and the ServiceRequests the backend holds. Where a test needs other
 * data, it changes h.State before OpenAppeals, so the tab's first load already reads the change.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CaltaNia.Backend;
using Xunit;

namespace CaltaNia.Tests
{
    public class AppealsTests
    {
        // A 8x8 PNG.
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR4nGM4YWOEFTEMLQkAbgpNgUG01EQAAAAASUVORK5CYII=";

        /// <summary>
        /// Signs in first because the menu is only reachable after login, then returns the appeals
        /// screen as rendered after the second tap.
        /// </summary>
        static string OpenAppeals(Harness h)
        {
            h.Login();
            return h.Do("tap Ещё", "tap Связаться с нами");
        }

        [Fact]
        public void TheTabListsThisMonthsRequests()
        {
            using var h = new Harness();
            var screen = OpenAppeals(h);
            Assert.Contains("1-100001", screen);
            Assert.Contains("1-100002", screen);
        }

        [Fact]
        public void ANewRequestWithAPhotoIsSentAndListed()
        {
            using var h = new Harness();
            // CALTANIA_PHOTOS is set to a folder holding only receipt.png before "Прикрепить фото"
            // is tapped. The "[Trash]" check then shows that a photo was attached to the draft.
            var photos = Directory.CreateDirectory(Path.Combine(h.Home, "photos")).FullName;
            File.WriteAllBytes(Path.Combine(photos, "receipt.png"), Convert.FromBase64String(Png));
            Environment.SetEnvironmentVariable("CALTANIA_PHOTOS", photos);
            OpenAppeals(h);
            h.Do("tap TypeComboBox", "tap Работа персонала",
                "tap GasStationComboBox", "type GasStationComboBox Примор", "tap АЗС Приморский проспект",
                "type Description На колонке нет чека", "tap Прикрепить фото");
            Assert.Contains("[Trash]", h.Screen);

            // Sending shows the thank-you dialog. Only after it is dismissed with OK does the new
            // request's number appear in the list.
            Assert.Contains("!!! Спасибо за ваше обращение", h.Do("tap Отправить"));
            var created = h.State.ServiceRequests.Last();
            // The partial text "Примор" is typed to filter the station list, and the chosen
            // station must arrive at the backend as the id "st-02".
            Assert.Equal(("Работа персонала", "st-02", "На колонке нет чека"), (created.Type, created.GasStationId, created.Description));
            // The stored attachment must equal the base64 text the file was written from, so the
            // photo reaches the backend byte for byte.
            Assert.Equal(Png, created.Attachments.Single().Attachment);
            Assert.Contains(created.SrNumber, h.Do("tap OK"));
        }

        [Fact]
        public void ExpandingARequestShowsItsPhotoWhichOpensFullScreen()
        {
            using var h = new Harness();
            OpenAppeals(h);
            Assert.Contains("[MainImage]", h.Do("tap 1-100001"));
            Assert.Contains("=== OpenFullScreenImage (dialog)", h.Do("tap MainImage"));
        }

        [Fact]
        public void AnAttachmentThatIsNoImageIsADocumentOpenedFromTheCache()
        {
            using var h = new Harness();
            // The PDF is added to the backend's request before the tab is opened, so the list
            // already includes it when it loads.
            var request = h.State.ServiceRequests.Single(r => r.SrNumber == "1-100002");
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4");
            request.Attachments.Add(new AttachedFile { AttachmentId = "AT900001", Attachment = Convert.ToBase64String(pdf), AttachmentExt = "pdf" });
            OpenAppeals(h);
            var screen = h.Do("tap 1-100002");
            Assert.DoesNotContain("[MainImage]", screen);

            h.Do("tap Открыть документ №1");
            // Opening the document writes it under Home/cache, named by AttachmentId plus
            // AttachmentExt, and the bytes must match what was attached.
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(h.Home, "cache", "AT900001.pdf")));
        }

        [Fact]
        public void TypeAndTextAreRequired()
        {
            using var h = new Harness();
            OpenAppeals(h);
            var count = h.State.ServiceRequests.Count;
            // The type is checked before the text, so an empty form reports only the type. Once a
            // type is picked, the text is reported next.
            Assert.Contains("Заполните поле: Тип обращения", h.Do("tap Отправить"));
            h.Do("tap OK", "tap TypeComboBox", "tap Другое");
            Assert.Contains("Заполните поле: Текст обращения", h.Do("tap Отправить"));
            // An unchanged count shows that neither failed send created a request.
            Assert.Equal(count, h.State.ServiceRequests.Count);
        }

        [Fact]
        public void ThePeriodArrowsListAnotherPeriod()
        {
            using var h = new Harness();
            // Dated one year back from now, so it falls outside this month's list and only a year
            // arrow reaches it.
            h.State.ServiceRequests.Add(new ServiceRequest
            {
                ServiceRequestId = "SR900001", ClientId = "100001", SrNumber = "1-900001",
                Type = "Другое", Description = "Год назад", OpeningDate = DateTime.Now.AddYears(-1)
            });
            OpenAppeals(h);
            var screen = h.Do("tap PreviousYear");
            Assert.Contains("1-900001", screen);
            Assert.DoesNotContain("1-100001", screen);
        }
    }
}
