// Stand-in for the RRAS web API: the System, Admin, Contractor and Users routes that RRASClient and
// RRASPublicClient call, each answered from the data held in memory.
using System.Reflection;
using System.Security.Claims;
using MiniExcelLibs;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Server
{
    public static class ApiEndpoints
    {
        private static readonly PropertyInfo[] CountProperties = typeof(QuarterReportData).GetProperties()
            .Where(p => p.PropertyType == typeof(int?) && p.Name != nameof(QuarterReportData.ServiceCountyNumber)).ToArray();

        public static void Map(WebApplication app)
        {
            var system = app.MapGroup("/System").RequireAuthorization();
            system.MapGet("GetQuarters", (DataStore store) => store.Quarters);
            system.MapGet("GetYears", (DataStore store) => store.Years);
            system.MapGet("GetActiveFiscalYear", (DataStore store) => Results.Text(store.ActiveYear));
            system.MapGet("GetCounties", (DataStore store) => store.Counties);
            system.MapGet("GetQuarterDefinitionByQuarterNumber/{year}/{quarter:int}", (DataStore store, string year, int quarter) =>
                store.QuarterDefinitions.FirstOrDefault(d => d.FiscalYear == year && d.Quarter == quarter) is { } definition
                    ? Results.Ok(definition) : Results.Text($"No quarter {quarter} in fiscal year {year}", statusCode: StatusCodes.Status404NotFound));

            var admin = app.MapGroup("/Admin").RequireAuthorization("Admin");
            admin.MapGet("GetAllContracts/{year}", (DataStore store, string year) => store.Contracts.Where(c => c.FiscalYear == year));
            admin.MapPut("SetDefaultYear/{year}", (DataStore store, string year) =>
            {
                if (!store.Years.Any(y => y.Key == year))
                {
                    return Results.Text($"Unknown fiscal year {year}", statusCode: StatusCodes.Status400BadRequest);
                }
                store.ActiveYear = year;
                return Results.Ok();
            });
            admin.MapGet("GetAgencyStatusReport/{year}", (DataStore store, string year) => AgencyStatuses(store, year));
            admin.MapGet("DownloadAgencyStatusReport/{year}", (DataStore store, string year) =>
                Xlsx(AgencyStatuses(store, year), $"AgencyStatus_{year}.xlsx"));
            admin.MapGet("DownloadDataReport", (DataStore store) => Xlsx(store.Reports.Select(report =>
            {
                var contract = store.Contracts.FirstOrDefault(c => c.ContractId == report.ContractId);
                var row = new Dictionary<string, object>
                {
                    ["ContractNumber"] = contract?.ContractNumber,
                    ["AgencyName"] = contract?.AgencyName,
                    ["FiscalYear"] = contract?.FiscalYear
                };
                foreach (var property in typeof(QuarterReportData).GetProperties())
                {
                    row[property.Name] = property.GetValue(report);
                }
                return row;
            }).ToList(), "DataReport.xlsx"));
            admin.MapGet("GetAgencyTotalsAllQuartersReport/{year}", (DataStore store, string year) =>
            {
                var contractIds = store.Contracts.Where(c => c.FiscalYear == year).Select(c => c.ContractId).ToList();
                return AllQuarters(store.Reports.Where(r => contractIds.Contains(r.ContractId)).ToList());
            });
            admin.MapGet("GetImportContracts/{year}", (DataStore store, string year) => store.ImportContracts.Where(c => c.FiscalYear == year));
            admin.MapPost("Import/{year}", (DataStore store, string year) =>
            {
                lock (store)
                {
                    var imported = store.ImportContracts.Where(c => c.FiscalYear == year).ToList();
                    store.Contracts.AddRange(imported);
                    store.ImportContracts.RemoveAll(imported.Contains);
                    return Results.Text($"Imported {imported.Count} contracts for {year}");
                }
            });

            var contractor = app.MapGroup("/Contractor").RequireAuthorization();
            contractor.MapGet("GetContracts/{year}", (DataStore store, ClaimsPrincipal principal, string year) =>
            {
                var vendor = store.Users.First(u => u.Id == principal.FindFirstValue("sub")).VendorNumber;
                return store.Contracts.Where(c => c.FiscalYear == year && c.VendorNumber == vendor);
            });
            contractor.MapGet("GetContractAllQuartersReport/{id:int}", (DataStore store, int id) => ContractReport(store, id));
            contractor.MapGet("DownloadContractAllQuartersReport/{id:int}", (DataStore store, int id) =>
            {
                var report = ContractReport(store, id);
                return Xlsx(CountProperties.Select(p => new Dictionary<string, object>
                {
                    ["Field"] = p.Name,
                    ["Quarter 1"] = p.GetValue(report.Quarter1),
                    ["Quarter 2"] = p.GetValue(report.Quarter2),
                    ["Quarter 3"] = p.GetValue(report.Quarter3),
                    ["Quarter 4"] = p.GetValue(report.Quarter4),
                    ["Total"] = p.GetValue(report.Total)
                }).ToList(), $"Contract_{id}_Report.xlsx");
            });
            contractor.MapGet("GetContractQuarterReportData/{id:int}/{quarter:int}", (DataStore store, int id, int quarter) =>
                QuarterData(store, id, quarter));
            contractor.MapGet("DownloadContractReport/{id:int}/{quarter:int}", (DataStore store, int id, int quarter) =>
                Xlsx(new[] { QuarterData(store, id, quarter) }, $"Contract_{id}_Quarter_{quarter}_Report.xlsx"));
            contractor.MapPost("AddOrUpdateQuarterReportData", (DataStore store, QuarterReportData data) =>
            {
                if (!store.Contracts.Any(c => c.ContractId == data.ContractId))
                {
                    return Results.Text($"Contract {data.ContractId} does not exist", statusCode: StatusCodes.Status400BadRequest);
                }
                lock (store)
                {
                    store.Reports.RemoveAll(r => r.ContractId == data.ContractId && r.Quarter == data.Quarter);
                    store.Reports.Add(data);
                }
                return Results.Ok();
            });

            var users = app.MapGroup("/Users").RequireAuthorization("Admin");
            users.MapGet("", (DataStore store) => store.Users);
            users.MapGet("{id}", (DataStore store, string id) => store.Users.Where(u => u.Id == id));
            users.MapGet("GetAgencies", (DataStore store) => store.Agencies).AllowAnonymous();
            users.MapPost("RegisterUser", (DataStore store, UserView registration) =>
            {
                registration.Id = Guid.NewGuid().ToString();
                registration.Status = "Pending";
                lock (store)
                {
                    store.Registrations.Add(registration);
                }
                return Results.Ok();
            }).AllowAnonymous();
            users.MapGet("GetRegistrations", (DataStore store) => store.Registrations);
            users.MapPost("ApproveRegistration", (DataStore store, UserView registration) =>
            {
                lock (store)
                {
                    var pending = store.Registrations.FirstOrDefault(r => r.Id == registration.Id);
                    if (pending == null)
                    {
                        return Results.Text($"Registration {registration.Id} not found", statusCode: StatusCodes.Status404NotFound);
                    }
                    store.Registrations.Remove(pending);
                    store.Users.Add(new StoredUser
                    {
                        Id = pending.Id, FirstName = pending.FirstName, LastName = pending.LastName, Email = pending.Email,
                        Phone = pending.Phone, Title = pending.Title, VendorNumber = pending.VendorNumber,
                        Status = "Active", Role = "User.Contractor"
                    });
                    return Results.Ok();
                }
            });
            users.MapPost("DenyRegistration", (DataStore store, UserView registration) =>
                store.Registrations.RemoveAll(r => r.Id == registration.Id) > 0
                    ? Results.Ok() : Results.Text($"Registration {registration.Id} not found", statusCode: StatusCodes.Status404NotFound));
            users.MapPut("UpdateUser", (DataStore store, UserView edited) =>
            {
                var user = store.Users.FirstOrDefault(u => u.Id == edited.Id);
                if (user == null)
                {
                    return Results.Text($"User {edited.Id} not found", statusCode: StatusCodes.Status404NotFound);
                }
                user.FirstName = edited.FirstName;
                user.LastName = edited.LastName;
                user.Email = edited.Email;
                user.Phone = edited.Phone;
                user.Title = edited.Title;
                user.VendorNumber = edited.VendorNumber;
                return Results.Ok();
            });
            users.MapDelete("DeactivateUser/{id}", (DataStore store, string id) =>
            {
                var user = store.Users.FirstOrDefault(u => u.Id == id);
                if (user == null)
                {
                    return Results.Text($"User {id} not found", statusCode: StatusCodes.Status404NotFound);
                }
                user.Status = "Inactive";
                return Results.Ok();
            });
        }

        private static AllQuarterReport ContractReport(DataStore store, int id)
        {
            return AllQuarters(store.Reports.Where(r => r.ContractId == id).ToList());
        }

        private static QuarterReportData QuarterData(DataStore store, int id, int quarter)
        {
            return store.Reports.FirstOrDefault(r => r.ContractId == id && r.Quarter == quarter)
                ?? new QuarterReportData { ContractId = id, Quarter = quarter };
        }

        /// <summary>
        /// Per contract of the year and quarter: no saved report, a saved one, or a certified one.
        /// </summary>
        private static List<AgencyStatus> AgencyStatuses(DataStore store, string year)
        {
            string Status(StoredContract contract, int quarter)
            {
                var report = store.Reports.FirstOrDefault(r => r.ContractId == contract.ContractId && r.Quarter == quarter);
                return report == null ? "Not Started" : report.CertifiedYN == "Y" ? "Submitted" : "In Progress";
            }
            return store.Contracts.Where(c => c.FiscalYear == year).Select(c => new AgencyStatus
            {
                ContractNumber = c.ContractNumber,
                AgencyName = c.AgencyName,
                Quarter1Status = Status(c, 1),
                Quarter2Status = Status(c, 2),
                Quarter3Status = Status(c, 3),
                Quarter4Status = Status(c, 4)
            }).ToList();
        }

        private static AllQuarterReport AllQuarters(List<QuarterReportData> reports)
        {
            return new AllQuarterReport
            {
                Quarter1 = Sum(reports.Where(r => r.Quarter == 1)),
                Quarter2 = Sum(reports.Where(r => r.Quarter == 2)),
                Quarter3 = Sum(reports.Where(r => r.Quarter == 3)),
                Quarter4 = Sum(reports.Where(r => r.Quarter == 4)),
                Total = Sum(reports)
            };
        }

        /// <summary>
        /// Sums every count; a blank count adds nothing, and a count blank in every report stays blank.
        /// </summary>
        private static QuarterReportData Sum(IEnumerable<QuarterReportData> reports)
        {
            var total = new QuarterReportData();
            foreach (var report in reports)
            {
                foreach (var property in CountProperties)
                {
                    if (property.GetValue(report) is int value)
                    {
                        property.SetValue(total, ((int?)property.GetValue(total) ?? 0) + value);
                    }
                }
            }
            return total;
        }

        private static IResult Xlsx(object rows, string fileName)
        {
            var stream = new MemoryStream();
            stream.SaveAs(rows, excelType: ExcelType.XLSX);
            return Results.File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
        }
    }
}
