// Stand-in for the university's web API (not reachable here): every path the app calls, answered
// from data.json and the changes that the writes make, kept in memory while the server runs.
// Start: dotnet run --project stubs/Api [--urls http://localhost:5080]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace AlnoTo.Api
{
    public static class ApiServer
    {
        public static void Main(string[] args)
        {
            var app = Build(args);
            if (!args.Contains("--urls"))
                app.Urls.Add("http://localhost:5080");
            app.Run();
        }

        /// <summary>The server over a fresh copy of data.json.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new Store(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))["students"].AsObject());
            store.Map(app);
            return app;
        }
    }

    class Store
    {
        readonly JsonObject students;
        readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        readonly List<JsonObject> reports = new List<JsonObject>();
        int nextRevisionId = 1000;

        public Store(JsonObject students) => this.students = students;

        static IResult Json(JsonNode node) => Results.Text(node?.ToJsonString() ?? "null", "application/json");

        static JsonObject Answer(string type, string message) => new JsonObject { ["Type"] = type, ["Message"] = message };

        static string Query(HttpContext context, string name) => context.Request.Query[name].ToString();

        static JsonNode Copy(JsonNode node) => node?.DeepClone();

        /// <summary>The JSON object the request carries, where passwords travel.</summary>
        static async Task<JsonObject> Body(HttpContext context) => await JsonSerializer.DeserializeAsync<JsonObject>(context.Request.Body);

        /// <summary>The student whose token the request carries, or null.</summary>
        string TokenOwner(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7).Trim(), out var owner) ? owner : null;
        }

        /// <summary>Runs the handler for the student named in the query when the token is theirs, else 401.</summary>
        IResult ForStudent(HttpContext context, Func<JsonObject, IResult> handler)
        {
            var owner = TokenOwner(context);
            if (owner == null || owner != Query(context, "studentId"))
                return Results.Unauthorized();
            lock (students)
                return handler(students[owner].AsObject());
        }

        /// <summary>Runs the handler for the token's student, for calls that name no student.</summary>
        IResult ForOwner(HttpContext context, Func<JsonObject, IResult> handler)
        {
            var owner = TokenOwner(context);
            if (owner == null)
                return Results.Unauthorized();
            lock (students)
                return handler(students[owner].AsObject());
        }

        static JsonObject FindById(JsonObject student, string list, string idName, string id)
            => student[list].AsArray().Select(n => n.AsObject()).FirstOrDefault(n => n[idName]?.ToString() == id);

        static string Money(decimal amount) => amount.ToString("#,##0.00", CultureInfo.InvariantCulture);

        public void Map(WebApplication app)
        {
            app.MapPost("/api/Security/Login", async (HttpContext c) =>
            {
                var password = (await Body(c))?["password"]?.ToString();
                lock (students)
                {
                    var id = Query(c, "studentId");
                    if (!students.ContainsKey(id))
                        return Results.Unauthorized();
                    if (students[id]["password"].ToString() != password)
                        return Json(Answer("Failure", "La contraseña no es correcta."));
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = id;
                    var answer = Answer("Success", "");
                    answer["Token"] = token;
                    return Json(answer);
                }
            });

            app.MapPost("/api/Security/SetNotficationToken", (HttpContext c) => ForOwner(c, s =>
            {
                s["notificationToken"] = Query(c, "token");
                return Json(Answer("Success", ""));
            }));

            app.MapGet("/api/Security/ResetPassword", (HttpContext c) =>
            {
                lock (students)
                    return students.ContainsKey(Query(c, "studentId"))
                        ? Json(new JsonObject { ["type"] = "success", ["Message"] = "Se ha enviado un correo para recuperar la contraseña." })
                        : Json(new JsonObject { ["type"] = "failure", ["Message"] = "El usuario no existe." });
            });

            app.MapPost("/api/Security/ChangePassword", async (HttpContext c) =>
            {
                var body = await Body(c);
                return ForStudent(c, s =>
                {
                    if (s["password"].ToString() != body?["password"]?.ToString())
                        return Json(Answer("Failure", "La contraseña actual no es correcta."));
                    s["password"] = body["newPassword"]?.ToString();
                    return Json(Answer("Success", "Contraseña cambiada correctamente."));
                });
            });

            app.MapGet("/api/Student/GetDetail", (HttpContext c) => ForStudent(c, s => Json(Copy(s["detail"]))));

            app.MapPost("/api/Student/EditProfile", async (HttpContext c) =>
            {
                var profile = await Body(c);
                return ForStudent(c, s =>
                {
                    var email = profile?["StudentEmail"]?.ToString() ?? "";
                    if (!email.Contains('@'))
                        return Json(new JsonObject { ["Type"] = "Failure", ["Message"] = new JsonArray("El correo electrónico no es válido.") });
                    var detail = s["detail"].AsObject();
                    detail["Name"] = profile["StudentName"]?.ToString();
                    s["phone"] = profile["StudentPhone"]?.ToString();
                    s["email"] = email;
                    return Json(new JsonObject { ["Type"] = "Success", ["Message"] = new JsonArray("Nombre actualizado.", "Teléfono actualizado.", "Correo electrónico actualizado.") });
                });
            });

            app.MapGet("/api/Student/GetCurrentCourses", (HttpContext c) => ForStudent(c, s => Json(Copy(s["courses"]))));
            app.MapGet("/api/Retiro/GetCourses", (HttpContext c) => ForStudent(c, s => Json(Copy(s["courses"]))));
            app.MapGet("/api/Report/GetPrograms", (HttpContext c) => ForStudent(c, s => Json(Copy(s["programs"]))));
            app.MapGet("/api/Report/MidGrade", (HttpContext c) => ForStudent(c, s => Json(Copy(s["midGrades"]))));
            app.MapGet("/api/Report/FinalGrade", (HttpContext c) => ForStudent(c, s => Json(Copy(s["finalGrades"]))));
            app.MapGet("/api/Revision/GetRevisions", (HttpContext c) => ForStudent(c, s => Json(Copy(s["revisions"]))));
            app.MapGet("/api/Retiro/IsOpen", (HttpContext c) => ForStudent(c, s => Json(new JsonObject { ["IsOpen"] = (bool)s["withdrawOpen"] })));

            app.MapGet("/api/Student/GetPensum", (HttpContext c) => ForStudent(c, s =>
                Json(Copy(s["pensum"][Query(c, "programCode")]) ?? new JsonArray())));

            app.MapGet("/api/Report/GetAcademicHistory", (HttpContext c) => ForStudent(c, s =>
                Json(new JsonArray(s["history"].AsArray().Where(h => h["COD_PROGRAMA"].ToString() == Query(c, "programCode")).Select(Copy).ToArray()))));

            app.MapGet("/api/Student/GetBalanceStatement", (HttpContext c) => ForStudent(c, s => Json(Statement(s["balance"].AsObject()))));

            app.MapGet("/api/Revision/GetFormulario", (HttpContext c) => ForStudent(c, s =>
            {
                var code = Query(c, "asignatura").Trim();
                var grade = s["finalGrades"].AsArray().FirstOrDefault(g => g["CRS_CDE"].ToString().Trim() == code);
                if (grade == null)
                    return Results.BadRequest();
                return Json(new JsonObject
                {
                    ["EstudianteId"] = Query(c, "studentId"),
                    ["Asignatura"] = new JsonObject
                    {
                        ["CodigoCompleto"] = code,
                        ["Nombre"] = grade["DESC_ASIGNATURA"].ToString(),
                        ["NombreProfesor"] = grade["NOMBRE_PROFESOR"]?.ToString().Trim(),
                        ["Calificacion"] = grade["CALIFICACION"].ToString(),
                        ["CRS_CDE"] = grade["CRS_CDE"].ToString(),
                    },
                    ["ElementosRevision"] = Copy(s["reviewElements"]),
                });
            }));

            app.MapPost("/api/Revision/Solicitar", (HttpContext c) => ForStudent(c, s =>
            {
                var code = Query(c, "asignatura").Trim();
                var grade = s["finalGrades"].AsArray().FirstOrDefault(g => g["CRS_CDE"].ToString().Trim() == code);
                if (grade == null || FindById(s, "reviewElements", "Codigo", Query(c, "elementoRevisionId")) == null)
                    return Results.BadRequest();
                if (FindById(s, "revisions", "CourseCode", code) != null)
                    return Json(Answer("Failure", "Ya existe una solicitud de revisión para esta asignatura."));
                s["revisions"].AsArray().Add(new JsonObject
                {
                    ["RevisionId"] = (nextRevisionId++).ToString(),
                    ["CourseCode"] = code,
                    ["CourseDescription"] = grade["DESC_ASIGNATURA"].ToString(),
                    ["ProfesorName"] = grade["NOMBRE_PROFESOR"]?.ToString().Trim(),
                    ["ProfesorEmail"] = grade["ProfesorEmail"]?.ToString(),
                    ["Grade"] = grade["CALIFICACION"].ToString(),
                    ["Comment"] = Query(c, "ComentarioAcedemico"),
                    ["Status"] = new JsonObject { ["IdEstado"] = "1", ["Descripcion"] = "Solicitada", ["Mensaje"] = "" },
                });
                return Json(Answer("Success", "Solicitud registrada."));
            }));

            app.MapPost("/api/Revision/Cancel", (HttpContext c) => ForOwner(c, s =>
            {
                var revision = FindById(s, "revisions", "RevisionId", Query(c, "revisionId"));
                if (revision == null)
                    return Results.BadRequest();
                s["revisions"].AsArray().Remove(revision);
                return Json(Answer("Success", "Revisión cancelada."));
            }));

            app.MapPost("/api/Retiro/Retirar", async (HttpContext c) =>
            {
                var body = await Body(c);
                var codes = body?["codes"]?.AsArray().Select(n => n.ToString()).ToList() ?? new List<string>();
                return ForStudent(c, s => Withdraw(s, body?["password"]?.ToString(), codes));
            });

            app.MapGet("/api/Notification/GetList", (HttpContext c) => ForStudent(c, s =>
                Json(new JsonArray(s["notifications"].AsArray().Select(n => (JsonNode)new JsonObject
                {
                    ["Id"] = (int)n["Id"],
                    ["TemplateId"] = (int)n["Id"],
                    ["StudentId"] = int.Parse(Query(c, "studentId")),
                    ["Show"] = true,
                    ["Readed"] = (bool)n["Readed"],
                    ["JobTime"] = n["Date"].ToString(),
                    ["Template"] = new JsonObject { ["Id"] = (int)n["Id"], ["Subject"] = n["Subject"].ToString() },
                }).ToArray()))));

            app.MapGet("/api/Notification/GetDetail", (HttpContext c) => ForOwner(c, s =>
            {
                var notification = FindById(s, "notifications", "Id", Query(c, "notificationId"));
                return notification == null ? Results.BadRequest() : Json(new JsonObject
                {
                    ["Id"] = (int)notification["Id"],
                    ["Subject"] = notification["Subject"].ToString(),
                    ["Message"] = notification["Message"].ToString(),
                    ["Date"] = notification["Date"].ToString(),
                });
            }));

            app.MapPost("/api/Notification/SetRead", (HttpContext c) => ForOwner(c, s =>
            {
                var notification = FindById(s, "notifications", "Id", Query(c, "notificationId"));
                if (notification == null)
                    return Results.BadRequest();
                notification["Readed"] = true;
                return Json(Answer("Success", ""));
            }));

            app.MapPost("/api/Notification/Delete", (HttpContext c) => ForOwner(c, s =>
            {
                var notification = FindById(s, "notifications", "Id", Query(c, "notificationId"));
                if (notification == null)
                    return Results.BadRequest();
                s["notifications"].AsArray().Remove(notification);
                return Json(Answer("Success", ""));
            }));

            app.MapPost("/api/Informes/PostAppErrors", (HttpContext c) => ForStudent(c, s =>
            {
                lock (reports)
                    reports.Add(new JsonObject { ["StudentId"] = Query(c, "studentId"), ["Title"] = Query(c, "titulo"), ["Content"] = Query(c, "contenido") });
                return Json(Answer("Success", "Su reporte fue enviado correctamente."));
            }));
        }

        /// <summary>
        /// Charges and payments with their totals. The balance is the previous balance less the
        /// charges plus the payments, so a negative balance is what the student owes.
        /// </summary>
        static JsonObject Statement(JsonObject balance)
        {
            var currency = balance["CurrencyCode"].ToString();
            var previous = (decimal)balance["BalanceAnterior"];
            JsonObject Section(string id, string description, JsonArray lines, out decimal total)
            {
                var details = lines.Select((l, i) => (JsonNode)new JsonObject
                {
                    ["Row"] = (i + 1).ToString(),
                    ["Concept"] = l["Concept"].ToString(),
                    ["Credits"] = l["Credits"].ToString(),
                    ["Monto"] = ((decimal)l["Monto"]).ToString(CultureInfo.InvariantCulture),
                    ["MontoFormatted"] = Money((decimal)l["Monto"]),
                    ["CurrencyCode"] = currency,
                }).ToArray();
                total = lines.Sum(l => (decimal)l["Monto"]);
                return new JsonObject
                {
                    ["Id"] = id,
                    ["Description"] = description,
                    ["CurrencyCode"] = currency,
                    ["Monto"] = total.ToString(CultureInfo.InvariantCulture),
                    ["MontoFormatted"] = Money(total),
                    ["Detail"] = details.Length == 0 ? null : new JsonArray(details),
                };
            }

            var charges = Section("1", "Cargos facturados", balance["Charges"].AsArray(), out var charged);
            var payments = Section("2", "Pagos realizados", balance["Payments"].AsArray(), out var paid);
            var current = previous - charged + paid;
            return new JsonObject
            {
                ["BalanceAnterior"] = new JsonObject
                {
                    ["Id"] = "0",
                    ["Description"] = "Balance anterior",
                    ["CurrencyCode"] = currency,
                    ["Monto"] = previous.ToString(CultureInfo.InvariantCulture),
                    ["MontoFormatted"] = Money(previous),
                },
                ["CargosFacturados"] = charges,
                ["PagosRealizados"] = payments,
                ["BalanceActual"] = current.ToString(CultureInfo.InvariantCulture),
                ["BalanceActualFormatted"] = Money(current),
                ["TotalPagar"] = current.ToString(CultureInfo.InvariantCulture),
                ["TotalPagarFormatted"] = Money(current),
            };
        }

        /// <summary>
        /// Withdraws the chosen courses: the password must be the student's, the period open, and
        /// each chosen course's co-requisite chosen too.
        /// </summary>
        static IResult Withdraw(JsonObject student, string password, List<string> codes)
        {
            if (student["password"].ToString() != password)
                return Results.Json(new JsonObject(), statusCode: StatusCodes.Status401Unauthorized);
            if (!(bool)student["withdrawOpen"])
                return Results.Json(Answer("Failure", "El periodo de retiro está cerrado."), statusCode: StatusCodes.Status400BadRequest);

            var courses = student["courses"].AsArray().Select(n => n.AsObject()).ToList();
            var chosen = courses.Where(c => codes.Contains(c["ADV_REQ_CDE"].ToString())).ToList();
            var missing = chosen.Where(c => c["COREQ"] != null && !codes.Contains(c["COREQ"].ToString())).Select(c =>
            {
                var coreq = courses.First(o => o["ADV_REQ_CDE"].ToString() == c["COREQ"].ToString());
                return (JsonNode)new JsonObject
                {
                    ["Clave"] = c["ADV_REQ_CDE"].ToString(),
                    ["Descripcion"] = c["CRS_TITLE"].ToString(),
                    ["ClaveCO"] = coreq["ADV_REQ_CDE"].ToString(),
                    ["DescripcionCO"] = coreq["CRS_TITLE"].ToString(),
                };
            }).ToArray();
            if (missing.Length > 0)
            {
                var refusal = Answer("Failure", "");
                refusal["Correquisitos"] = new JsonArray(missing);
                return Results.Json(refusal, statusCode: StatusCodes.Status400BadRequest);
            }

            foreach (var course in chosen)
                course["CALIFICACION"] = "R";
            var answer = Answer("Success", "Retiro realizado correctamente.");
            answer["Authorization"] = true;
            return Results.Json(answer);
        }
    }
}
