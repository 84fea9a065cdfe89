// Stand-in for the outside demo-access web form (https://go.demo-access.example/DemoAppAccessNL, ...DE,
// ...EN) that a first-time demo user fills in (DemoEnterUserDetails, 002_BradaRio): served under
// /demo-access, the form per language (name, e-mail, company, a submit button) and, after the submit,
// an answer page holding the element with id demoappdataentered.
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BradaRioApi
{
    public static class DemoAccess
    {
        // Per form: the title, the fields' placeholders (name, e-mail, company), the button, the thanks.
        static readonly Dictionary<string, string[]> Texts = new()
        {
            ["/DemoAppAccessNL"] = new[] { "Toegang tot de demo-app", "Naam", "E-mail", "Bedrijf", "Versturen", "Bedankt" },
            ["/DemoAppAccessDE"] = new[] { "Zugang zur Demo-App", "Name", "E-Mail", "Firma", "Absenden", "Danke" },
            ["/DemoAppAccessEN"] = new[] { "Demo app access", "Name", "E-mail", "Company", "Submit", "Thank you" },
        };

        public static void Map(WebApplication app) => app.Map(new PathString("/demo-access"), branch => branch.Run(async h =>
        {
            if (!Texts.TryGetValue(h.Request.Path, out var t))
            {
                h.Response.StatusCode = 404;
            }
            else if (h.Request.Method == "POST")
            {
                var name = WebUtility.HtmlEncode((await h.Request.ReadFormAsync())["name"]);
                await h.Response.WriteAsync($"<html><body><h1>{t[0]}</h1><p id=\"demoappdataentered\">{t[5]}, {name}.</p></body></html>");
            }
            else
            {
                await h.Response.WriteAsync($"<html><body><h1>{t[0]}</h1><form method=\"post\"><input name=\"name\" placeholder=\"{t[1]}\">"
                    + $"<input name=\"email\" placeholder=\"{t[2]}\"><input name=\"company\" placeholder=\"{t[3]}\"><button type=\"submit\">{t[4]}</button></form></body></html>");
            }
            Console.WriteLine($"{h.Request.Method} {h.Request.PathBase}{h.Request.Path} -> {h.Response.StatusCode}");
        }));
    }
}
