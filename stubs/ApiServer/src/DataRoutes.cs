// Stand-in for the backend's device-data service, its activity statistics and the reminder
// "files" function.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public sealed partial class BackendServer
    {
        private class FileRequest
        {
            public string Type { get; set; }
            public string File { get; set; }
            public string Lang { get; set; }
        }

        private void MapDeviceData(WebApplication web)
        {
            web.MapPost("/api/v1/MyoDeviceData", async (HttpContext context) =>
            {
                var upload = await context.Request.ReadFromJsonAsync<DeviceUpload>();
                return Protected(context, upload.UserId, user =>
                {
                    // A repeated upload of the same set is accepted once.
                    if (store.Uploads.Any(u => u.Id == upload.Id)) return Results.Ok();
                    upload.UploadDate = DateTime.UtcNow;
                    store.Uploads.Add(upload);
                    return Results.Created("/api/v1/MyoDeviceData/" + upload.Id, null);
                });
            });

            // One entry for the device: the requested counter list has one element per day, week,
            // month or year of the range, each summing the uploads created then as "last" + key.
            // A device without uploads gets the entry too: zero counters, no dates but the first
            // upload date (the default date), which the app reads.
            web.MapGet("/api/v1/myo-remote-diagnostics/get-activity/{userId}/{deviceId}",
                (HttpContext context, string userId, string deviceId, DateTime startDate, DateTime endDate, string dateRangeCategory) =>
                Protected(context, userId, user =>
                {
                    var uploads = store.Uploads.Where(u => u.UserId == userId && u.DeviceId == deviceId).OrderBy(u => u.CreationDate).ToList();

                    Func<DateTime, object> period = dateRangeCategory switch
                    {
                        "daily" => d => d,
                        "weekly" => d => (ISOWeek.GetYear(d), ISOWeek.GetWeekOfYear(d)),
                        "monthly" => d => (d.Year, d.Month),
                        "yearly" => d => d.Year,
                        _ => null,
                    };
                    if (period == null) return Results.BadRequest();

                    var counters = new List<(object Period, Dictionary<string, long> Counter)>();
                    for (var day = startDate.Date; day <= endDate.Date; day = day.AddDays(1))
                    {
                        if (counters.Count == 0 || !counters[^1].Period.Equals(period(day)))
                            counters.Add((period(day), new Dictionary<string, long>()));
                        foreach (var upload in uploads.Where(u => u.CreationDate.Date == day))
                            foreach (var count in upload.ActivityCounter ?? new Dictionary<string, long>())
                                counters[^1].Counter["last" + count.Key] = counters[^1].Counter.GetValueOrDefault("last" + count.Key) + count.Value;
                    }

                    var first = uploads.FirstOrDefault();
                    return Results.Json(new[]
                    {
                        new
                        {
                            UserId = userId, DeviceId = deviceId, DeviceIdMaster = first?.DeviceIdMaster, SerialNumberMaster = first?.SerialNumberMaster,
                            FirstUploadDate = uploads.Select(u => u.UploadDate).DefaultIfEmpty().Min(), LastUploadDate = uploads.Max(u => (DateTime?)u.UploadDate),
                            FirstCreationDate = first?.CreationDate, LastCreationDate = uploads.LastOrDefault()?.CreationDate,
                            DailyCounter = dateRangeCategory == "daily" ? counters.Select(c => (object)new { CreateDate = (DateTime)c.Period, ActivityCounter = c.Counter }).ToList() : new List<object>(),
                            WeeklyCounter = dateRangeCategory == "weekly" ? counters.Select(c => { var (y, w) = ((int, int))c.Period; return (object)new { CalenderWeek = w.ToString(), Year = y.ToString(), ActivityCounter = c.Counter }; }).ToList() : new List<object>(),
                            MonthlyCounter = dateRangeCategory == "monthly" ? counters.Select(c => { var (y, m) = ((int, int))c.Period; return (object)new { Month = m.ToString(), Year = y.ToString(), ActivityCounter = c.Counter }; }).ToList() : new List<object>(),
                            YearlyCounter = dateRangeCategory == "yearly" ? counters.Select(c => (object)new { Year = c.Period.ToString(), ActivityCounter = c.Counter }).ToList() : new List<object>(),
                        }
                    });
                }));

            // The files function answers with the links of the matching files (English when the
            // language has none); the caller fetches the last one.
            web.MapPost("/api/files", async (HttpContext context) =>
            {
                var body = await context.Request.ReadFromJsonAsync<FileRequest>();
                lock (store)
                {
                    var name = $"{body.Type}/{body.File}-{body.Lang}.html";
                    if (!store.Files.ContainsKey(name)) name = $"{body.Type}/{body.File}-en.html";
                    if (!store.Files.ContainsKey(name)) return Results.NotFound();
                    return Results.Json(new[] { new { uri = $"{context.Request.Scheme}://{context.Request.Host}/files/{name}" } });
                }
            });

            web.MapGet("/files/{**name}", (string name) =>
            {
                lock (store)
                    return store.Files.TryGetValue(name, out var html) ? Results.Content(html, "text/html") : Results.NotFound();
            });
        }
    }
}
