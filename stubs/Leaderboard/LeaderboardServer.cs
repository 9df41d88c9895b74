// Stand-in for the game's leaderboard server: it keeps the uploaded scores in memory and lists
// them, best first, in the shape the game reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

public static class LeaderboardServer
{
    record Row(string app_id, string user_id, string name, string created_at, float score);

    public static void Main(string[] args) => Start(args).WaitForShutdown();

    public static WebApplication Start(string[] args)
    {
        WebApplication app = WebApplication.Create(args);
        var rows = new List<Row>();
        app.MapGet("/leaderboards/put.php", (string app_id, string name, float score) =>
        {
            lock (rows)
            {
                rows.Add(new Row(app_id, (rows.Count + 1).ToString(), name, DateTime.UtcNow.ToString("u"), score));
            }
            return "stored";
        });
        app.MapGet("/leaderboards/get.php", (string app_id) =>
        {
            lock (rows)
            {
                return new { leaderboard = rows.Where(r => r.app_id == app_id).OrderByDescending(r => r.score).Select(r => new { r.user_id, r.name, r.created_at, r.score }).ToArray() };
            }
        });
        app.Start();
        return app;
    }
}
