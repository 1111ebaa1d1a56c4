/*
 * Checks the tabbed shell, its Ещё menu, the header actions and the push-driven dialogs, each on a
 * freshly signed-in Harness. Some assertions read device effects: the brightness service resolved
 * from the app's Prism container, and the harness's printed device log. Push tests send a JSON
 * payload, wait 2.5 seconds for its dialog to appear, and then act on that dialog.
 */
using System.Linq;
using CaltaNia.Interfaces;
using Prism.Ioc;
using Xunit;

namespace CaltaNia.Tests
{
    public class ShellTests
    {
        [Fact]
        public void TheShellShowsItsTabsAndEachTabShowsItsPage()
        {
            using var h = new Harness();
            var screen = h.Login();
            Assert.Contains("=== Tabbed", screen);
            Assert.Contains("70000000000012345", screen);
            Assert.Contains("Все", h.Do("tap Абонементы"));
            Assert.Contains("Персональные", h.Do("tap Акции"));
            Assert.Contains("- pin ", h.Do("tap АЗС"));
            Assert.Contains("70000000000012345", h.Do("tap Главная"));
        }

        [Fact]
        public void TheMenuOpensTheQrCodeAtFullBrightnessAndRestoresItAfter()
        {
            using var h = new Harness();
            h.Login();
            // The IBrightnessService is resolved from the app's own container, so the test reads
            // the same service the QR page changes.
            var brightness = h.Phone.App.Container.Resolve<IBrightnessService>();
            var before = brightness.GetBrightness();
            var screen = h.Do("tap Ещё", "tap Открыть QR-код");
            Assert.Contains("(QR_CODE 70000000000012345)", screen);
            // The QR page raises brightness to 1. Moving on to another page must restore the value
            // read before.
            Assert.Equal(1f, brightness.GetBrightness());
            h.Do("tap Ещё", "tap Связаться с нами");
            Assert.Equal(before, brightness.GetBrightness());
            Assert.Contains("[Отправить]", h.Screen);
        }

        [Fact]
        public void TheMenuLogsOutAndTheBackendEndsTheSession()
        {
            using var h = new Harness();
            h.Login();
            Assert.Contains("=== LoginPage", h.Do("tap Ещё", "tap Выход"));
            Assert.All(h.State.Sessions, s => Assert.True(s.Revoked));
        }

        [Fact]
        public void TheHeaderCallsTheHotlineAndOpensTheHelpPage()
        {
            using var h = new Harness();
            h.Login();
            h.Do("tap Call-center");
            // Dialing is a device call, visible only in the printed log and not on the screen.
            Assert.Contains("[device] dial: 88000000000", h.Printed.ToString());
            // Tapping the client's first name in the header opens the page with transaction
            // history and contact information.
            Assert.Contains("История транзакций", h.Do("tap " + h.State.Clients[0].FirstName));
            Assert.Contains("=== AccountPage", h.Do("tap Контактная информация"));
            Assert.Contains("Выйти", h.Do("back"));
            Assert.Contains("=== LoginPage", h.Do("tap Выйти"));
        }

        [Fact]
        public void PushesOpenTheirDialogsAndCloseSessionRevokesTheToken()
        {
            using var h = new Harness();
            h.Login();
            var session = h.State.Sessions.Single();
            // The push carries this session's own refresh token. The wait gives the dialog time to
            // open.
            h.Do("push {\"revoke_token\":\"" + session.RefreshToken + "\"}", "wait 2.5");
            Assert.Contains("=== PushCloseSessionView (dialog)", h.Screen);
            h.Do("tap Закрыть сессию");
            Assert.True(session.Revoked);
            Assert.DoesNotContain("(dialog)", h.Screen);

            h.Do("push {\"image\":\"https://promo.example/new.png\",\"open_url\":\"https://promo.example\"}", "wait 2.5");
            Assert.Contains("=== PushImageView (dialog)", h.Screen);
        }

        [Fact]
        public void ACloseSessionDialogThatOpensAfterLogoutStillCloses()
        {
            using var h = new Harness();
            h.Login();
            // The logout happens before the dialog opens, so closing it afterwards must still work
            // and leave login showing.
            h.Do("push {\"revoke_token\":\"" + h.State.Sessions.Single().RefreshToken + "\"}", "tap Ещё", "tap Выход", "wait 2.5");
            Assert.Contains("=== PushCloseSessionView (dialog)", h.Screen);
            h.Do("tap Закрыть сессию");
            Assert.DoesNotContain("(dialog)", h.Screen);
            Assert.Contains("=== LoginPage", h.Screen);
        }
    }
}
