/*
 * Covers onboarding, phone sign-in by SMS or call code, registration, profile editing and the
 * ending of sessions, each on a fresh Harness. Tests read one-time codes from h.State.Codes, keyed
 * by the digits-only phone, so they can type the issued code or a deliberately wrong one. Pages
 * appear in the screen text as "=== Name" headers and entries as "<Name: value>", which the
 * assertions match. The backend's session list shows whether a sign-in or a logout reached the
 * server.
 */
using System.Linq;
using Xunit;

namespace CaltaNia.Tests
{
    public class LoginTests
    {
        [Fact]
        public void OnboardingShowsTheSlidesAndSkipReachesLogin()
        {
            using var h = new Harness();
            h.Start();
            // Onboarding shows its position as "(n of 3)". Далее advances one slide, and
            // Пропустить jumps straight to login.
            Assert.Contains("(1 of 3)", h.Screen);
            Assert.Contains(h.State.Slides[0].Title, h.Screen);
            h.Do("tap Далее");
            Assert.Contains("(2 of 3)", h.Screen);
            h.Do("tap Пропустить");
            Assert.Contains("=== LoginPage", h.Screen);
        }

        [Fact]
        public void TheSmsCodeSignsInAndTheNextStartSkipsLogin()
        {
            using var h = new Harness();
            h.Login();
            Assert.DoesNotContain("=== LoginPage", h.Screen);
            Assert.Contains(h.State.Sessions, s => !s.Revoked);
            // Start runs again on the same harness, and the stored session must carry the client
            // past the login page.
            Assert.DoesNotContain("=== LoginPage", h.Start());
        }

        [Fact]
        public void OnlyAnElevenToThirteenDigitPhoneGoesOn()
        {
            using var h = new Harness();
            h.Start();
            h.Do("tap Пропустить");
            // Ten digits, seventeen digits and an email address each fail the phone format check
            // and leave the hint on screen.
            foreach (var wrong in new[] { "7999000000", "70000000000000001", "client@mail.example" })
            {
                h.Do("type PhoneEntry " + wrong, "tap Войти");
                Assert.Contains("в формате 7 XXX XXXXXXX", h.Screen);
            }
            // A number typed as "8 (999) 000-00-01" is accepted and shown back as "+7(999)
            // 000-00-01". The punctuation is ignored and the leading 8 is shown as 7.
            h.Do("type PhoneEntry 8 (999) 000-00-01", "tap Войти", "tap Код по SMS");
            Assert.Contains("+7(999) 000-00-01", h.Screen);
        }

        [Fact]
        public void AWrongCodeShowsTheServerErrorAndClearsTheCode()
        {
            using var h = new Harness();
            h.Start();
            h.Do("tap Пропустить", "type PhoneEntry 79990000001", "tap Войти", "tap Код по SMS");
            // Picks whichever of two six-digit codes differs from the issued one, so the typed
            // code is wrong whatever the server generated.
            var wrong = h.State.Codes["79990000001"] == "000000" ? "111111" : "000000";
            h.Do("type Entry " + wrong);
            Assert.Contains("Неверный код подтверждения", h.Screen);
            // After the error, the code entry is shown empty.
            Assert.Contains("<Entry: ()>", h.Screen);
        }

        [Fact]
        public void ACallCodeIsFourDigitsAndAnSmsCodeSix()
        {
            using var h = new Harness();
            h.Start();
            // A call code asks for the last 4 digits, and the code stored for it has length 4,
            // unlike the six-digit SMS codes.
            h.Do("tap Пропустить", "type PhoneEntry 79990000001", "tap Войти", "tap Код по звонку");
            Assert.Contains("Введите 4 последние цифры", h.Screen);
            Assert.Equal(4, h.State.Codes["79990000001"].Length);
            h.Do("type Entry " + h.State.Codes["79990000001"]);
            Assert.DoesNotContain("=== LoginPage", h.Screen);
        }

        [Fact]
        public void RegistrationCreatesTheClientThroughTheProfile()
        {
            using var h = new Harness();
            h.Start();
            h.Do("tap Пропустить", "type PhoneEntry 79991112233", "tap Зарегистрироваться");
            h.Do("type Entry " + h.State.Codes["79991112233"]);
            Assert.Contains("=== AccountPage", h.Screen);
            // The names after "type" are the entries' names. The profile is filled in and consent
            // ticked before Сохранить.
            h.Do("type LastName Петров", "type FirstName Иван", "type BirthDate 05.03.1990", "type Email ivan@mail.example", "tap Consent", "tap Сохранить");
            Assert.Contains("Данные успешно сохранены", h.Screen);
            h.Do("tap OK");
            var client = h.State.Clients.Single(c => c.Phone == "79991112233");
            Assert.Equal("Иван", client.FirstName);
            // The typed 05.03.1990 reaches the backend as 03/05/1990, with the month before the
            // day.
            Assert.Equal("03/05/1990", client.BirthDate);
            Assert.DoesNotContain("=== AccountPage", h.Screen);
        }

        [Fact]
        public void TheProfileChecksTheNameTheDateAndTheEmail()
        {
            using var h = new Harness();
            h.Start();
            h.Do("tap Пропустить", "type PhoneEntry 79991112233", "tap Зарегистрироваться");
            h.Do("type Entry " + h.State.Codes["79991112233"]);
            // A digit in the last name trips the name check. Each later step corrects one field
            // and breaks the next, so every message is reached in turn.
            h.Do("type LastName Петров1", "type FirstName Иван", "type BirthDate 05.03.1990", "type Email ivan@mail.example", "tap Consent", "tap Сохранить");
            Assert.Contains("Проверьте правильность ввода ФИО", h.Screen);
            // 31 February does not exist, so the date check refuses it.
            h.Do("tap OK", "type LastName Петров", "type BirthDate 31.02.1990", "tap Сохранить");
            Assert.Contains("Проверьте правильность ввода даты", h.Screen);
            h.Do("tap OK", "type BirthDate 05.03.1990", "type Email ivan@mail", "tap Сохранить");
            Assert.Contains("Email имеет неверный формат", h.Screen);
            // None of the refused saves may create the client on the backend.
            Assert.DoesNotContain(h.State.Clients, c => c.Phone == "79991112233");
        }

        [Fact]
        public void EditingTheProfileSendsTheChangedName()
        {
            using var h = new Harness();
            h.Login();
            h.Do("go AccountPage");
            // The loaded first name fills the FirstName entry when the profile page opens.
            Assert.Contains("<FirstName: " + h.State.Clients[0].FirstName + ">", h.Screen);
            h.Do("type FirstName Пётр", "tap Сохранить");
            Assert.Contains("Данные успешно изменены", h.Screen);
            h.Do("tap OK");
            Assert.Equal("Пётр", h.State.Clients[0].FirstName);
            Assert.DoesNotContain("=== AccountPage", h.Screen);
        }

        [Fact]
        public void ATokenTheServerStillRefusesAfterARefreshEndsSignInWithAnError()
        {
            using var h = new Harness();
            // With zero-minute access tokens, every token issued is refused at once, so even the
            // refreshed one fails. The second session counted below is the refresh's.
            h.State.Settings.AccessTokenMinutes = 0;
            h.Login();
            Assert.Contains("Не удалось войти", h.Screen);
            Assert.Equal(2, h.State.Sessions.Count);
        }

        [Fact]
        public void AProfileWithNoBirthDateKeepsTheTypedOne()
        {
            using var h = new Harness();
            // A client with no stored birth date. The date typed on the profile must still be sent
            // and saved.
            h.State.Clients[0].BirthDate = null;
            h.Login();
            h.Do("go AccountPage", "type BirthDate 05.03.1990", "tap Сохранить");
            Assert.Contains("Данные успешно изменены", h.Screen);
            Assert.Equal("03/05/1990", h.State.Clients[0].BirthDate);
        }

        [Fact]
        public void CancellingChangesPutsTheLoadedProfileBackEachTime()
        {
            using var h = new Harness();
            h.Login();
            var name = "<FirstName: " + h.State.Clients[0].FirstName + ">";
            // Cancelling is repeated to show that the loaded name comes back on the second cancel
            // as well as the first.
            Assert.Contains(name, h.Do("go AccountPage", "type FirstName Пётр", "tap Отменить изменения"));
            Assert.Contains(name, h.Do("type FirstName Пётр", "tap Отменить изменения"));
        }

        [Fact]
        public void OpeningLoginEndsTheStoredSession()
        {
            using var h = new Harness();
            h.Login();
            // Navigating straight to /LoginPage, without the menu, must revoke every stored
            // session, so a new start lands on login again.
            h.Do("go /LoginPage");
            Assert.Contains("=== LoginPage", h.Screen);
            Assert.All(h.State.Sessions, s => Assert.True(s.Revoked));
            Assert.Contains("=== LoginPage", h.Start());
        }
    }
}
