/*
 * Builds complete HTML report pages as strings for three kinds of report: passwords, controller
 * status and commissionings. Each public GetHtmlPage overload first picks a controller or
 * commissioning list. It then builds per-device sections from the private table builders and wraps
 * them with GetContainer under the project name and address. The private GetHtmlPage adds the
 * document shell and an inline stylesheet. Tables are nested div elements that CSS table-display
 * classes lay out, built up as cell, row, table, container and page strings. Names, descriptions,
 * passwords and project fields go through Utils.EscapeHtml before concatenation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Static class of extension and helper methods that keeps no state; every call builds fresh
    /// strings.
    /// </summary>
    public static class ReportUtilities
    {
        /// <summary>
        /// Row for the user password table: passes the controller's user password to
        /// GetAdminOrUserPasswordTableRow, and the password report calls it through Select.
        /// </summary>
        private static string GetTableRowUserPassword(this ControllerInfo controllerInfo)
        {
            return GetAdminOrUserPasswordTableRow(controllerInfo.Name,controllerInfo.Description,controllerInfo.UserPassword);
        }

        /// <summary>
        /// Admin counterpart of GetTableRowUserPassword, with the same layout but the controller's
        /// admin password.
        /// </summary>
        private static string GetTableRowAdminPassword(this ControllerInfo controllerInfo)
        {
            return GetAdminOrUserPasswordTableRow(controllerInfo.Name,controllerInfo.Description,controllerInfo.AdminPassword);
        }

        /// <summary>
        /// Returns a two-cell row. The left half holds the escaped name above the escaped
        /// description in italics, and the right half holds the escaped password. Both password
        /// tables share this layout, so their columns line up with the Device/Password header row.
        /// </summary>
        private static string GetAdminOrUserPasswordTableRow(string name, string description, string password)
        {
           
            var deviceCell = "<div>" + Utils.EscapeHtml(name) + "</div>" +
                             "<div style='font-style:italic'>" + Utils.EscapeHtml(description) + "</div>";
            return GetTableRow(new List<string>
            {
               GetTableRowCell(deviceCell, halfWidth: true),
               GetTableRowCell(Utils.EscapeHtml(password), halfWidth: true)
            });
        }

        public static string GetHtmlPage(this PasswordReport passwordReport)
        {
            // A null report still yields a complete page, with an empty title, header and content.
            if (passwordReport == null)
            {
                return GetHtmlPage("","","");
            }
            var listOfHtmlTables =new List<string>();
            // FromProject takes the controllers of the attached project, and any other source type
            // uses the report's own list. The same list feeds both tables, so rows appear in the
            // same order in each.
            var listOfControllers = passwordReport.ReportSourceType == ReportSourceType.FromProject
                                  ? passwordReport.Project.Controllers
                                  : passwordReport.ListOfControllers;

            if (passwordReport.IsUserPasswordIncluded)
            {
                // The header row is the first element, so controller rows follow it. Example:
                // three controllers give four rows in the table.
                var userTableRows = new List<string>()
                {
                    GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.Device, halfWidth: true),
                        GetTableRowCell(AppResources.Password, halfWidth: true)
                    })
                };

                // Select is lazy, but AddRange enumerates it at once, so the rows are built here,
                // one per controller.
                userTableRows.AddRange(listOfControllers.Select(controllerInfo => controllerInfo.GetTableRowUserPassword()));

                var userPasswordTable = "<div>" +
                                    "<h2 style ='width:100%;text-align:center;'>" + AppResources.UserPassword + "</h2>" +
                                    GetTable(userTableRows,noBorder:true) +
                                    "</div>";

                listOfHtmlTables.Add(userPasswordTable);
            }

            // Admin section follows the user section, so when both flags are set the admin table
            // comes second on the page.
            if (passwordReport.IsAdminPasswordIncluded)
            {
                var adminTableRows = new List<string>()
                {
                    GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.Device, halfWidth: true),
                        GetTableRowCell(AppResources.Password, halfWidth: true)
                    })
                };

                adminTableRows.AddRange(listOfControllers.Select(controllerInfo => controllerInfo.GetTableRowAdminPassword()));

                var adminPasswordTable = "<div>" +
                                        "<h2 style ='width:100%;text-align:center;'>" + AppResources.AdminPassword + "</h2>" +
                                        GetTable(adminTableRows,noBorder:true) +
                                        "</div>";

                listOfHtmlTables.Add(adminPasswordTable);
            }

            // The subtitle is the project description and street address on two lines; without a
            // project it is empty. The project name below goes through a null-conditional, so with
            // no project EscapeHtml receives null.
            string subTitle = passwordReport.Project != null ?
                              Utils.EscapeHtml(passwordReport.Project.Description) +"<br/>" +
                              Utils.EscapeHtml(passwordReport.Project.Location.StreetAddress) : String.Empty;

            // With neither password flag set the section list is empty, and GetContainer returns
            // an empty div without the project header, leaving only the report title.
            var reportContent = GetContainer(listOfHtmlTables,Utils.EscapeHtml(passwordReport.Project?.Name),subTitle);

            // Report name and description form the header markup that the private GetHtmlPage
            // places in its top centered cell.
            var title = "<h1>" + Utils.EscapeHtml(passwordReport.Name) + "</h1>" +
            "<h3>" + Utils.EscapeHtml(passwordReport.Description)+ "</h3>";

            return GetHtmlPage(AppResources.PasswordReport,title,reportContent);
        }


        /// <summary>
        /// Status report: one list item per controller, with optional info, notification and
        /// configuration sections. Notification and configuration data are matched from the
        /// report's commissionings by controller Id. The controller list is chosen the same way as
        /// in the password report.
        /// </summary>
        public static string GetHtmlPage(this ControllerStatusReport controllerStatusReport)
        {
            var listOfCommissionings =
                            controllerStatusReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.FromProject
                            ? controllerStatusReport.Project.Controllers
                            : controllerStatusReport.ListOfControllers;

            // Every section is already joined into one string, so the container gets a one-element
            // list and never reaches its empty-list branch.
            var controllerTable = GetControllerAndConfigTables(listOfCommissionings,
                                                      controllerStatusReport.ListOfCommissionings,
                                                      controllerStatusReport.IsAdminPasswordIncluded,
                                                      controllerStatusReport.IsUserPasswordIncluded,
                                                      controllerStatusReport.IsControllerInfoIncluded,
                                                      controllerStatusReport.IsConfigurationParametersIncluded,
                                                      controllerStatusReport.IsControllerNotificationStatusIncluded);

            var title = "<h1>" + Utils.EscapeHtml(controllerStatusReport.Name) + "</h1>" +
                        "<h3>" + Utils.EscapeHtml(controllerStatusReport.Description) + "</h3>";

            string subTitle = controllerStatusReport.Project != null ?
                              Utils.EscapeHtml(controllerStatusReport.Project.Description) +"<br/>" +
                              Utils.EscapeHtml(controllerStatusReport.Project.Location.StreetAddress) : string.Empty;

            var reportContent = GetContainer(new List<string>() { controllerTable }, Utils.EscapeHtml(controllerStatusReport.Project?.Name), subTitle);

            return GetHtmlPage(AppResources.ReportControllerStatus, title, reportContent);
        }

        /// <summary>
        /// Commissioning report: walks the report's commissionings directly instead of a controller
        /// list, so each list item is one commissioning, headed by its Id and last modification
        /// time.
        /// </summary>
        public static string GetHtmlPage(this CommissioningReport commissioningReport)
        {
            var commissioningsTable = GetCommissioningsTables(commissioningReport.ListOfCommissionings,
                                                      commissioningReport.IsAdminPasswordIncluded,
                                                      commissioningReport.IsUserPasswordIncluded,
                                                      commissioningReport.IsControllerInfoIncluded,
                                                      commissioningReport.IsConfigurationParametersIncluded,
                                                      commissioningReport.IsControllerNotificationStatusIncluded);

            string subTitle = commissioningReport.Project != null ?
                              Utils.EscapeHtml(commissioningReport.Project.Description) +"<br/>" +
                              Utils.EscapeHtml(commissioningReport.Project.Location.StreetAddress) : "";


            var reportContent = GetContainer(new List<string>() { commissioningsTable }, Utils.EscapeHtml(commissioningReport.Project?.Name), subTitle);

            var title = "<h1>" + Utils.EscapeHtml(commissioningReport.Name) + "</h1>" +
            "<h3>" + Utils.EscapeHtml(commissioningReport.Description) + "</h3>";

            return GetHtmlPage(AppResources.ReportCommissionings, title, reportContent);
        }

        /// <summary>
        /// Renders an unordered list with one item per controller. The flags add sections in a
        /// fixed order: controller info, notifications, configuration. Data for the last two comes
        /// from the first commissioning whose ControllerInfo.Id equals the controller's Id; when
        /// several match, only the first is used. addCommissioningDate defaults to false and the
        /// status report does not pass it, so the h2 title stays empty there.
        /// </summary>
        private static string GetControllerAndConfigTables(List<ControllerInfo> controllerInfos,
                                               List<Commissioning> commissionings,
                                               bool withAdminPwd, bool withUserPwd,
                                               bool withControllerInfo,
                                               bool withConfiguration,
                                               bool withDeviceNotificationStatus,
                                               bool addCommissioningDate = false)
        {
            var listHtml = "<div>" +
                            "<ul>";
            // A null controller list still produces the outer markup, "<div><ul></ul></div>".
            if (controllerInfos != null)
            {
                foreach (var controllerInfo in controllerInfos)
                {
                    var tables = new List<string>();

                    if (withControllerInfo)
                    {
                        var listOfRows = GetControllerInfoTableRows(controllerInfo,
                                                                    withAdminPwd,
                                                                    withUserPwd);


                        // Info section: an escaped, centered heading above the rows in a
                        // borderless table.
                        var table = "<div>" +
                                        "<h3 style ='width:100%;text-align:center;'>" +
                                        Utils.EscapeHtml(AppResources.ControllerInfo) +
                                        "</h3>" +
                                            GetTable(listOfRows, true) +
                                    "</div>";

                        tables.Add(table);
                    }

                    if (withDeviceNotificationStatus)
                    {
                        // commissionings may be null; the null-conditional then gives no match, so
                        // the notification list stays empty.
                        var correspondingCommissioning = commissionings?.FirstOrDefault(c => c.ControllerInfo.Id == controllerInfo.Id);
                        var notifications = new List<string>();
                        if (correspondingCommissioning != null)
                        {
                            // Entries appear in order: one name per set error bit, then
                            // presentation mode, then motion detection test mode. Example: two set
                            // error bits plus presentation mode give three notification rows.
                            notifications.AddRange(GetErrorNameAsStrings(correspondingCommissioning.ControllerErrors));
                            if (correspondingCommissioning.PresentationMode)
                            {
                                notifications.Add(AppResources.NotificationPresentationModeMessage);
                            }
                            if (correspondingCommissioning.IsInPirTestMode)
                            {
                                notifications.Add(AppResources.MotionDetectionTestActive);
                            }
                        }

                        // When nothing applies, the notification section is left out entirely
                        // instead of showing an empty table.
                        if (notifications.Count > 0)
                        {
                            tables.Add(GetNotificationsTable(notifications));
                        }
                    }

                    var title = "";
                    // Configuration needs both the flag and a non-null commissioning list. The
                    // table is added only when the matched commissioning has a configuration.
                    if (withConfiguration && commissionings!=null)
                    {
                        var commissioning = commissionings.FirstOrDefault(c => c.ControllerInfo.Id == controllerInfo.Id);
                        title = addCommissioningDate ? AppResources.Commissioning +" "+ 
                                                commissioning.Id.ToString() + " " + 
                                                commissioning.LastModified.ToString()
                                : "";

                        var configuration = commissioning?.Configuration;
                        if (configuration != null)
                        {
                            tables.Add(GetConfigurationTable(configuration));
                        }
                    }
                    // Sections are concatenated in the order they were added above.
                    var tablesAsHtmlStr = tables.Aggregate("", (current, table) => current + table);

                    // When the info table is shown it already holds the name, so the header is
                    // only the Device label. Otherwise the escaped name follows in parentheses; a
                    // controller named Hall A gives the label plus " (Hall A) ".
                    var header = !withControllerInfo ?
                                    AppResources.Device + " (" + Utils.EscapeHtml(controllerInfo.Name) + ") " :
                                    AppResources.Device;
                    // Each item is an h2 title, an h3 header and a div holding the joined
                    // sections.
                    var tableHtml = "<li>" +
                                    "<h2>" + title + "</h2>" +
                                    "<h3>" + header + "</h3>" +
                                    "<div>" + tablesAsHtmlStr + "</div>" +
                                    "</li>";

                    listHtml = listHtml + tableHtml;
                }
            }
            listHtml = listHtml + "</ul>" +
                       "</div>";
            return listHtml;
        }

        /// <summary>
        /// Same layout as GetControllerAndConfigTables, but driven by commissionings. Controller
        /// info comes from each commissioning's own ControllerInfo, so no Id lookup is needed, and
        /// the item header names the commissioning instead of the device.
        /// </summary>
        private static string GetCommissioningsTables(List<Commissioning> commissionings,
                                             bool withAdminPwd, bool withUserPwd,
                                             bool withControllerInfo,
                                             bool withConfiguration,
                                             bool withDeviceNotificationStatus,
                                             bool addCommissioningDate = false)
        {
           var listHtml = "<div>" +
                          "<ul>";
            // A null list yields only the empty outer markup, "<div><ul></ul></div>".
            if (commissionings != null)
            {
                foreach (var commissioning in commissionings)
                {
                    var tables = new List<string>();

                    if (withControllerInfo)
                    {
                        var listOfRows = GetControllerInfoTableRows(commissioning.ControllerInfo,
                                                                    withAdminPwd,
                                                                    withUserPwd);


                        var table = "<div>" +
                                        "<h3 style ='width:100%;text-align:center;'>" +
                                        Utils.EscapeHtml(AppResources.ControllerInfo) +
                                        "</h3>" +
                                            GetTable(listOfRows, true) +
                                    "</div>";

                        tables.Add(table);
                    }

                    if (withDeviceNotificationStatus)
                    {
                        var notifications =new List<string>();
                        // When a commissioning is present, notifications are built in the same
                        // order as in the status report: error names, presentation mode, motion
                        // detection test.
                        if (commissioning != null)
                        {
                            notifications.AddRange(GetErrorNameAsStrings(commissioning.ControllerErrors));
                            if (commissioning.PresentationMode)
                            {
                                notifications.Add(AppResources.NotificationPresentationModeMessage);
                            }
                            if (commissioning.IsInPirTestMode)
                            {
                                notifications.Add(AppResources.MotionDetectionTestActive);
                            }
                        }

                        if (notifications.Count > 0)
                        {
                            tables.Add(GetNotificationsTable(notifications));
                        }
                    }

                    var title = "";
                    // The title stays empty unless addCommissioningDate is set, and the
                    // commissioning report leaves it at its default of false.
                    if (withConfiguration)
                    {
                        title = addCommissioningDate ? AppResources.Commissioning +" "+ 
                                                commissioning.Id.ToString() + " " + 
                                                 commissioning.LastModified.ToString()
                                : String.Empty;

                        var configuration = commissioning?.Configuration;
                        if (configuration != null & withConfiguration)
                        {
                            tables.Add(GetConfigurationTable(configuration));
                        }
                    }
                    var tablesAsHtmlStr = tables.Aggregate("", (current, table) => current + table);

                    // The header is the Commissioning label, the Id, five spaces and LastModified
                    // in the "F" standard format, which is the culture's full long date and long
                    // time pattern. Browsers collapse the run of spaces to one when rendering.
                    var header = AppResources.Commissioning +" "+ 
                                                commissioning.Id.ToString() + "     " + 
                                                 commissioning.LastModified.ToString("F");                    
                    var tableHtml = "<li>" +
                                    "<h2>" + title + "</h2>" +
                                    "<h3>" + header + "</h3>" +
                                    "<div>" + tablesAsHtmlStr + "</div>" +
                                    "</li>";

                    listHtml = listHtml + tableHtml;
                }
            }
            listHtml = listHtml + "</ul>" +
                       "</div>";
            return listHtml;
        }

        /// <summary>
        /// Builds one row per notification, in the given order, under a centered heading in a
        /// borderless table. The empty string in each row adds no markup, so each row has a single
        /// half-width cell with the escaped text.
        /// </summary>
        private static string GetNotificationsTable(List<string> notifications)
        {
            var listOfRows = new List<string>();
            foreach (var notification in notifications)
            {
                var row =GetTableRow(new List<string>
                {
                    "",
                    GetTableRowCell(Utils.EscapeHtml(notification), halfWidth: true)
                });
                listOfRows.Add(row);
            }

            var table = "<div>" +
                            "<h3 style ='width:100%;text-align:center;'>" +
                                Utils.EscapeHtml(AppResources.DeviceNotificationStatus) +
                            "</h3>" +
                            GetTable(listOfRows, true) +
                        "</div>";
            return table;
        }

        /// <summary>
        /// Four fixed rows come first: escaped name, escaped description, type name from
        /// Utils.ConvertControllerTypeToName, and firmware version. The admin password row and then
        /// the user password row follow when requested. Example: both flags true gives six rows.
        /// </summary>
        private static List<string> GetControllerInfoTableRows(ControllerInfo controllerInfo,
                                             bool withAdminPwd,bool withUserPwd)
        {
            var rows = new List<string>
            {
                GetTableRow(new List<string>
                {
                    GetTableRowCell(Utils.EscapeHtml(AppResources.DeviceName), halfWidth: true),
                    GetTableRowCell(Utils.EscapeHtml(controllerInfo.Name), halfWidth: true)
                }),

                GetTableRow(new List<string>
                {
                    GetTableRowCell(Utils.EscapeHtml(AppResources.Description), halfWidth: true),
                    GetTableRowCell(Utils.EscapeHtml(controllerInfo.Description), halfWidth: true)
                }),
                GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.ControllerType, halfWidth: true),
                    GetTableRowCell(Utils.ConvertControllerTypeToName(controllerInfo.Type), halfWidth: true)
                }),
                GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.FwVersion, halfWidth: true),
                    GetTableRowCell(controllerInfo.FwVersion, halfWidth: true)
                }),
            };

            if (withAdminPwd)
            {
                rows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.AdminPassword, halfWidth: true),
                    GetTableRowCell(Utils.EscapeHtml(controllerInfo.AdminPassword), halfWidth: true)
                }));
            }

            if (withUserPwd)
            {
                rows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.UserPassword, halfWidth: true),
                    GetTableRowCell(Utils.EscapeHtml(controllerInfo.UserPassword), halfWidth: true)
                }));
            }
            return rows;

        }

        /// <summary>
        /// Lazily yields one display name for each ErrorIndex value that BitUtils.IsBitSet reports
        /// as set in deviceErrors. Enum.GetValues returns the values sorted by numeric value, so
        /// names come out in ascending index order. Nothing runs until the result is enumerated.
        /// </summary>
        public static IEnumerable<string> GetErrorNameAsStrings(byte deviceErrors)
        {
            foreach (var errorIndex in Enum.GetValues(typeof(ErrorIndex)))
            {
                if (BitUtils.IsBitSet(deviceErrors, (byte)(ErrorIndex)errorIndex))
                {
                    yield return ErrorToStringConverter.GetErrorNameAsStrings((ErrorIndex)errorIndex);
                }
            }
        }

        /// <summary>
        /// Builds the configuration table, whose rows depend on the feature flags and on
        /// configuration.Type. Four types, LuxEyeDali, DaliEcoBt, DaliAcuBt and DaliEcoRtcBt, form
        /// a group that gets extra percent-level rows. The rows for name, daylight regulation,
        /// motion detection, standby, state after power failure and push button behaviour appear
        /// for every configuration.
        /// </summary>
        private static string GetConfigurationTable(Configuration configuration)
        {
            var configTable =new List<string>();

            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(Utils.EscapeHtml(AppResources.ConfigurationName), halfWidth: true),
                GetTableRowCell(Utils.EscapeHtml(configuration.Name), halfWidth: true),
            }));

            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(AppResources.LightRegulation + " " +
                                AppResources.Active, halfWidth: true),
                GetTableRowCell(configuration.DayLightRegulation
                    ? AppResources.Yes
                    : AppResources.No, halfWidth: true)
            }));
            // With daylight regulation on, the group shows the regulation value and LuxEyeSwitch
            // shows the same value as the switch-on limit; RegulationValue 60 prints "60 %". Other
            // types get neither row, but every type gets the auto switch-off row.
            if (configuration.DayLightRegulation)
            {
                if (configuration.Type == ControllerTypes.LuxEyeDali ||
                    configuration.Type == ControllerTypes.DaliEcoBt ||
                    configuration.Type == ControllerTypes.DaliAcuBt ||
                    configuration.Type == ControllerTypes.DaliEcoRtcBt)
                {
                    configTable.Add(GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.RegulationValue, halfWidth: true),
                        GetTableRowCell(configuration.RegulationValue + " %", halfWidth: true),
                    }));
                }
                else if (configuration.Type == ControllerTypes.LuxEyeSwitch)
                {
                    configTable.Add(GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.SwitchOnLimit, halfWidth: true),
                        GetTableRowCell(configuration.RegulationValue + " %", halfWidth: true),
                    }));
                }
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.AutoSwitchOff, halfWidth: true),
                    GetTableRowCell(configuration.LsAutomaticSwitchOff
                        ? AppResources.Yes
                        : AppResources.No, halfWidth: true)
                }));
            }
            else if (configuration.Type == ControllerTypes.LuxEyeDali ||
                     configuration.Type == ControllerTypes.DaliEcoBt ||
                    configuration.Type == ControllerTypes.DaliAcuBt ||
                    configuration.Type == ControllerTypes.DaliEcoRtcBt)
            {
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.StartWith, halfWidth: true),
                    GetTableRowCell(Utils.ConvertSwitchOnModeToString((SwitchOnModeState)configuration.SwitchOnMode), halfWidth: true),
                }));
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.SwitchOnLevel, halfWidth: true),
                    GetTableRowCell(configuration.SwitchOnLevel + " %", halfWidth: true)
                }));
            }

            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(AppResources.MotionDetection + " " +
                                AppResources.Active, halfWidth: true),
                GetTableRowCell(configuration.MotionDetection
                    ? AppResources.Yes
                    : AppResources.No, halfWidth: true)
            }));
            // Switch-off delay and automatic switch-on rows appear only when motion detection is
            // active.
            if (configuration.MotionDetection)
            {
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.SwitchOffDelay, halfWidth: true),
                    GetTableRowCell(Utils.ConvertSwitchoffDelayTimeValueToString(configuration.SwitchOffDelayTime), halfWidth: true),
                }));
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.AutomaticSwitchOn, halfWidth: true),
                    GetTableRowCell(configuration.MdAutomaticSwitchOn
                        ? AppResources.Yes
                        : AppResources.No, halfWidth: true)
                }));
            }
            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(AppResources.ActivateStandbyLevel, halfWidth: true),
                GetTableRowCell(configuration.StandByLevelState
                    ? AppResources.Yes
                    : AppResources.No, halfWidth: true)
            }));
            // With standby active, the standby level in percent is shown for the group only, while
            // the standby time is shown for any type.
            if (configuration.StandByLevelState)
            {
                if (configuration.Type == ControllerTypes.LuxEyeDali ||
                    configuration.Type == ControllerTypes.DaliEcoBt ||
                    configuration.Type == ControllerTypes.DaliAcuBt ||
                    configuration.Type == ControllerTypes.DaliEcoRtcBt)
                {
                    configTable.Add(GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.StandByLevel, halfWidth: true),
                        GetTableRowCell(configuration.StandByLevel + " %", halfWidth: true)
                    }));
                }
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.StandByTime, halfWidth: true),
                    GetTableRowCell(Utils.ConvertPirValueWithInfiniteToString(configuration.StandByTime), halfWidth: true)
                }));
            }
            // State after power failure and push button behaviour are shown for every type,
            // whatever the flags.
            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(AppResources.StateAfterPowerFailure, halfWidth: true),
                GetTableRowCell(Utils.ConvertStateAfterPowerFailureValueToString
                                            (configuration.StateAfterPowerFailure), halfWidth: true)
            }));
            configTable.Add(GetTableRow(new List<string>()
            {
                GetTableRowCell(AppResources.PushButtonBehaviour, halfWidth: true),
                GetTableRowCell(Utils.ConvertPushButtonBehaviourToString(configuration.PushButtonBehaviour), halfWidth: true)
            }));
            // Maximum and minimum light levels in percent apply to the four group types only.
            if (configuration.Type == ControllerTypes.LuxEyeDali ||
                configuration.Type == ControllerTypes.DaliEcoBt ||
                configuration.Type == ControllerTypes.DaliAcuBt ||
                configuration.Type == ControllerTypes.DaliEcoRtcBt)
            {
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.MaxLightLevel, halfWidth: true),
                    GetTableRowCell(configuration.MaxLightLevel + " %", halfWidth: true)
                }));
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.MinLightLevel, halfWidth: true),
                    GetTableRowCell(configuration.MinLightLevel + " %", halfWidth: true)
                }));
            }
            // Tunable white rows use three of the four group types, leaving out LuxEyeDali. The
            // Kelvin range rows follow only when the detection mode is not NotPresent.
            if(configuration.Type == ControllerTypes.DaliEcoBt ||
               configuration.Type == ControllerTypes.DaliAcuBt ||
               configuration.Type == ControllerTypes.DaliEcoRtcBt)
            {
                configTable.Add(GetTableRow(new List<string>()
                {
                    GetTableRowCell(AppResources.TwDetectionMode, halfWidth: true),
                    GetTableRowCell(Utils.ConvertTwDetectionModeValueToString(configuration.TwDetectionMode), halfWidth: true)
                }));
                if (configuration.TwDetectionMode != TwDetectionModes.NotPresent)
                {
                    configTable.Add(GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.MaxTwLevel, halfWidth: true),
                        GetTableRowCell(Utils.ConvertKelvinString(configuration.MaxTwLevel), halfWidth: true)
                    }));
                    configTable.Add(GetTableRow(new List<string>()
                    {
                        GetTableRowCell(AppResources.MinTwLevel, halfWidth: true),
                        GetTableRowCell(Utils.ConvertKelvinString(configuration.MinTwLevel), halfWidth: true)
                    }));
                }
            }

            // Wraps the collected rows under a centered Configuration heading in a borderless
            // table.
            var table ="<div>" +
                      "<h3 style ='width:100%;text-align:center;'>" +
                        AppResources.Configuration +
                      "</h3>" +
                        GetTable(configTable, true) +
                      "</div>";

            return table;
        }
        /// <summary>
        /// Joins the tables under an h2 header and an italic description. Header and description
        /// are inserted as given, so callers pass them already escaped. A null or empty list
        /// returns an empty div at once and drops the header and description too.
        /// </summary>
        private static string GetContainer(List<string> tables, string tableHeader = "", string tableDescription = "")
        {
            if (tables == null || tables.Count == 0)
            {
                return "<div></div>";
            }
            var tablesAsHtmlStr = tables.Aggregate("", (current, table) => current + table);
            return $@"
            <div>
               <h2>{tableHeader}</h2>
               <p><h3><i>{tableDescription}</i></h3></p>
               <div>{tablesAsHtmlStr}</div>
            </div>";
        }

        /// <summary>
        /// Joins rows inside a div of class "table"; noBorder adds "noborder", whose CSS rule sets
        /// the border to zero. Null or empty rows give an empty div.
        /// </summary>
        private static string GetTable(List<string> tableRows,bool noBorder=false)
        {
            if (tableRows == null || tableRows.Count == 0)
            {
                return "<div></div>";
            }
            var rowsAsHtmlStr = tableRows.Aggregate("", (current, tableRow) => current + tableRow);
            var tableClass =  noBorder? "table noborder" : "table";
            return $@"
            <div class='{tableClass}'>
                   {rowsAsHtmlStr}
            </div>";
        }

        /// <summary>
        /// Wraps the joined cells in a div of class tableRow, which the stylesheet displays as a
        /// table row. Null or empty cells give an empty div.
        /// </summary>
        private static string GetTableRow(List<string> rowCells)
        {
            if (rowCells == null || rowCells.Count == 0)
            {
                return "<div></div>";
            }
            var rowCellsAsHtmlStr = rowCells.Aggregate("", (current, rowCell) => current + rowCell);
            return $@"
            <div class='tableRow'>
                    {rowCellsAsHtmlStr}
            </div>";
        }

        /// <summary>
        /// halfWidth and withBorder choose one of four class names, and bold appends "bold".
        /// Example: halfWidth true with the other defaults gives class='tableRowHalfCell ', with a
        /// trailing space from the empty bold part. withStyle false leaves out the attribute,
        /// giving "&lt;div &gt;". Content is inserted as given.
        /// </summary>
        private static string GetTableRowCell(string cellContent,bool halfWidth=false,
                                              bool withStyle=true,  bool withBorder=true,bool bold=false)
        {
            var style = "";
            if (withStyle)
            {
                var cellClass = halfWidth ? (withBorder ? "tableRowHalfCell" : "tableRowCellHalfNoBorder") :
                                            (withBorder ? "tableRowCell" : "tableRowCellNoBorder");
                var cellStyle = bold ?  "bold" : "";
                style= "class='"+cellClass +" "+ cellStyle+"'";
            }
            return $@"<div {style}>{cellContent}</div>";
        }

        /// <summary>
        /// Wraps the content in a complete HTML5 document with a UTF-8 meta charset and an inline
        /// stylesheet. In this interpolated verbatim string, doubled braces emit the literal CSS
        /// braces, and single braces mark the three inserted values, which are not escaped here.
        /// contentHeader is placed inside an h1 in a centered, borderless one-cell table.
        /// </summary>
        private static string GetHtmlPage(string htmlTitle, string contentHeader, string content)
        {
            return $@"
                    <!DOCTYPE html>
                    <html>
                        <head>
                            <meta charset='utf-8'/>
                            <title>{htmlTitle}</title>
                            <style>
                    .contentHeader{{text-align:center;width:100%;}}
                    .table{{display:table;width:100%;border-spacing:3px;border-collapse: separate;border:1px solid #dcdcdc;margin-bottom:10px;}}
                    .tableHeading{{background-color:#EEE;display:table-header-group;font-weight:bold;}}
                    .tableRow{{display:table-row;}}
                    .tableRowCell{{border-bottom:1px solid #dcdcdc;display:table-cell;width:100%;}}
                    .tableRowCell .tableRowCellNoBorder{{border:0px}}
                    .tableRowHalfCell{{border-bottom:1px solid #dcdcdc;display:table-cell;padding:5px 5px 5px 5px;width:50%;}}
                    .tableRowCellHalf .tableRowCellHalfNoBorder{{border:0px}}
                    .bold{{font-weight:bold}}
                    .noborder{{border:0px;}}
                    .border{{border:1px solid #dcdcdc;}}</style>
                        </head>
                        <body>
                            <div class='contentHeader'>
                                <div class='table noborder'>
                                    <div class='tableRow'>
                                         <div class='tableRowCellNoBorder'><h1>{contentHeader}</h1></div>
                                    </div>
                                </div>
                            </div>
                            <div>
                            {content}
                            </div>
                        </body>
                    </html>";
        }
    }
}
