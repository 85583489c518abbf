/*
 * Contract for reading activity counters for a user and device between two dates, grouped by a
 * named date-range category.
 */
using WelmeVel.Api.ActivityDataModels;
using WelmeVel.Api.RestService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelmeVel.Api.ActivityDataService
{
    public interface IActivityDataService : IBaseApiClient
    {
        Task<List<ActivityCounterDto>> GetActivityDataAsync(string userId, string deviceId, DateTime startDate, DateTime endDate, string dateRangeCategory);
    }
}
