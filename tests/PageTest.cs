/*
 * Runs the built app with dotnet run on a fixed port and drives it in Chromium through Playwright.
 * It serves a generated data file by intercepting the request and overrides settings through local
 * storage. It then checks the card texts, the countdown, the image and audio playback, and finally
 * the case where the data file is missing. The server process is killed however the test ends.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace Signal.Tests
{
    public class PageTest
    {
        private const string Url = "http://127.0.0.1:5097/";

        [Fact]
        public async Task CountsDownToOwnPoints()
        {
            // The path climbs four directories from the working directory to reach src. Because of
            // --no-build, the app must already be built.
            using var server = Process.Start("dotnet", $"run --no-build --project ../../../../src --urls {Url}");
            try
            {
                using var playwright = await Playwright.CreateAsync();
                // The autoplay flag lets audio start without a user gesture, which the audio
                // assertions depend on.
                await using var browser = await playwright.Chromium.LaunchAsync(new()
                {
                    ExecutablePath = "/usr/bin/chromium",
                    Args = new[] { "--autoplay-policy=no-user-gesture-required", "--no-sandbox" }
                });
                var page = await browser.NewPageAsync();
                // Dates are built at request time, so on each load Alpha is 60 seconds past and
                // Beta 8 seconds ahead.
                await page.RouteAsync("**/test.json", route =>
                {
                    string At(int seconds) => DateTime.Now.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ss");
                    return route.FulfillAsync(new() { Body = JsonSerializer.Serialize(new[] {
                        new { Date = At(-60), Point = "Alpha", Text = "alpha text", Common = false },
                        new { Date = At(8), Point = "Beta", Text = "beta text", Common = true } }) });
                });
                // Retries navigation every 500 ms while the server starts. After 120 failed tries
                // the exception is no longer caught and fails the test.
                for (int i = 0; ; i++)
                {
                    try { await page.GotoAsync(Url); break; }
                    catch (PlaywrightException) when (i < 120) { await Task.Delay(500); }
                }
                // The reload makes the app read these overrides during initialization.
                await page.EvaluateAsync("() => { localStorage.DataFile = 'test.json'; localStorage.TimePreSound = 3; localStorage.ImgOn = true; localStorage.ImgPath = 'test.png'; }");
                await page.ReloadAsync();

                SetDefaultExpectTimeout(20000);
                var card = page.Locator(".mud-card");
                foreach (var text in new[] { "Alpha", "alpha text", "Beta", "beta text", "Общий сбор" })
                    await Expect(card).ToContainTextAsync(text);
                // Beta starts 8 seconds ahead, so by the time of this check the remaining time
                // shown lies between 3 and 8 seconds.
                await Expect(card).ToContainTextAsync(new Regex("00:0[3-8]"));
                await Expect(card).ToHaveAttributeAsync("style", new Regex("height:900px"));
                await Expect(page.Locator("img")).ToHaveAttributeAsync("src", "test.png");
                // For each audio element, joins its id, number of played ranges and volume into
                // one comma-separated string.
                const string audio = "[...document.querySelectorAll('audio')].map(a => a.id + a.played.length + a.volume).join()";
                await Expect(card).ToContainTextAsync("00:02");
                // With TimePreSound at 3, the pre sound has played by 00:02 while roar has not.
                // Both are at volume 0.75.
                Assert.Equal("pre10.75,roar00.75", await page.EvaluateAsync<string>(audio));
                await Expect(card).ToContainTextAsync("Финиш");
                // Once the countdown reaches the end, roar has played as well.
                Assert.Equal("pre10.75,roar10.75", await page.EvaluateAsync<string>(audio));

                // No route serves this file, so the download fails and the array stays null.
                await page.EvaluateAsync("() => localStorage.DataFile = 'missing.json'");
                await page.ReloadAsync();
                await page.WaitForTimeoutAsync(3000);
                await Expect(card).ToContainTextAsync("Данные не загружены");
            }
            finally
            {
                // Kill(true) also ends child processes started under dotnet run.
                server.Kill(true);
            }
        }
    }
}
