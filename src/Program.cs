/*
 * Builds a web app that registers Hangfire with in-memory storage and adds its middleware after
 * routing.
 */
using Hangfire;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddHangfire().UseInMemoryStorage();
var app = builder.Build();
app.UseRouting();
app.UseHangfire();
app.Run();
