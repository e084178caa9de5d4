/*
 * Starts the Blazor WebAssembly app by mounting App on the #app element. It registers an
 * HttpClient based at the host address, MudBlazor, local storage, a shared Helpers and the resize
 * service.
 */
using System;
using System.Net.Http;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using Signal;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddMudServices();
builder.Services.AddBlazoredLocalStorage();
// A singleton, so the settings and points loaded by Initialize are seen by every component.
builder.Services.AddSingleton<Helpers>();
builder.Services.AddScoped<IResizeService, ResizeService>();
await builder.Build().RunAsync();
