/*
 * Builds the MAUI application. It first initialises the SQLite native bindings and configures two
 * custom controls and the app fonts, then registers services in the dependency container. The
 * database, repository, HTTP, audio, Bible and community services are singletons, while pages and
 * view models are transient, so each resolution gets a new instance. The built provider is stored
 * in a static property so that code outside the container can resolve services once this method
 * returns.
 */
using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Infrastructure.Repositories;
using CyroLia.Services;
using CyroLia.ViewModels;
using CyroLia.Views;
using Plugin.Maui.Audio;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using System.Net.Http;

namespace CyroLia
{
    public static class MauiProgram
    {
        /// <summary>
        /// Stays null until CreateMauiApp has built the app.
        /// </summary>
        public static IServiceProvider? Services { get; private set; }

        public static MauiApp CreateMauiApp()
        {
            // Sets up SQLitePCL's native provider before any database object is created.
            SQLitePCL.Batteries.Init();

            var builder = MauiApp.CreateBuilder();

            PickerChrome.Configure();
            HymnSearchBar.Configure();

            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("SourceSerif4-Regular.ttf", "BookSerif");
                    fonts.AddFont("SourceSerif4-Semibold.ttf", "BookSerifSemibold");
                });

            builder.Services.AddSingleton(_ => new ZalreVikDatabase(
                DatabaseConstants.DatabasePath));

            builder.Services.AddSingleton<IHymnRepository, HymnRepository>();

            // pages
            builder.Services.AddTransient<HymnListPage>();
            builder.Services.AddTransient<HymnListViewModel>();

            builder.Services.AddTransient<AddHymnPage>();
            builder.Services.AddTransient<AddHymnViewModel>();

            builder.Services.AddTransient<HymnDetailViewModel>();
            builder.Services.AddTransient<HymnDetailPage>();

            builder.Services.AddTransient<EditHymnPage>();
            builder.Services.AddTransient<EditHymnViewModel>();

            // Dependencies
            builder.Services.AddSingleton<IAudioManager>(AudioManager.Current);
            // This shared client has a 30-second timeout. The Bible search service below does not
            // use it and builds its own client with a three-minute timeout.
            builder.Services.AddSingleton(new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(30)
            });

            builder.Services.AddSingleton<BibleService>();
            builder.Services.AddSingleton<PdfExporter>();
            // The factory runs on first resolution and keeps search data in a bible-search folder
            // under the app data directory.
            builder.Services.AddSingleton(_ =>
                new BibleSearchService(
                    new BibleTextClient(new HttpClient
                    {
                        Timeout = TimeSpan.FromMinutes(3)
                    }),
                    Path.Combine(FileSystem.AppDataDirectory, "bible-search")));
            builder.Services.AddSingleton<IMemberSessionStore, SecureMemberSessionStore>();
            builder.Services.AddSingleton<CommunityClient>();
            var app = builder.Build();
            // Any read of Services before this line returns null.
            Services = app.Services;
            return app;
        }
    }
}
