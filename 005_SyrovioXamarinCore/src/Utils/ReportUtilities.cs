/*
 * Builds self-contained HTML report pages for controllers as strings, with the layout drawn by CSS
 * classes defined in one embedded style block. The three public GetHtmlPage extension methods, for
 * password, controller status and commissioning reports, each pick their data, build section
 * tables and hand a heading and a body to the private three-string GetHtmlPage overload, which
 * wraps them in a full document. Sections are nested strings built bottom-up: GetTableRowCell
 * makes a cell, GetTableRow joins cells, GetTable joins rows and GetContainer joins tables under a
 * project heading. The helpers insert their content verbatim, so callers escape user-supplied text
 * with Utils.EscapeHtml before passing it in. No state is shared between calls; every method
 * returns a fresh string.
 */
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.Xamarin.Core.Utils
{
    /// <summary>
    /// Every method is static and works only on its arguments, so the class can be called from any
    /// report view without setup.
    /// </summary>
    public static class ReportUtilities
    {
        #region PW Report
        /// <summary>
        /// Builds one two-cell row for the user-password table: the controller's name and
        /// description on the left and its user password on the right.
        /// </summary>
        private static string GetTableRowUserPassword(this ControllerInfo controllerInfo)
        {
            return GetAdminOrUserPasswordTableRow(controllerInfo.Name, controllerInfo.Description, controllerInfo.UserPassword);
        }

        /// <summary>
        /// Same layout as the user-password row, but the right cell holds the controller's admin
        /// password.
        /// </summary>
        private static string GetTableRowAdminPassword(this ControllerInfo controllerInfo)
        {
            return GetAdminOrUserPasswordTableRow(controllerInfo.Name, controllerInfo.Description, controllerInfo.AdminPassword);
        }

        /// <summary>
        /// The left cell stacks the name over an italic description in two divs, and both cells are
        /// half width with a border, giving the two-column table shared by both password sections.
        /// </summary>
        private static string GetAdminOrUserPasswordTableRow(string name, string description, string password)
        {
            // Name and description are escaped here because GetTableRowCell puts its content into
            // the markup as given, and the surrounding div tags must stay literal.
            var deviceNameAndDescription = string.Format("<div>{0}</div><div style='font-style:italic'>{1}</div>",
                                              Utils.EscapeHtml(name),
                                              Utils.EscapeHtml(description));
             return GetTableRow(new List<string>
             {
                 GetTableRowCell(deviceNameAndDescription,halfWidth:true,withStyle:true, withBorder:true),
                 GetTableRowCell(Utils.EscapeHtml(password), halfWidth:true, withStyle:true, withBorder:true)
             });
        }
        
        /// <summary>
        /// Creates a html string with all styles as style attributes in element
        /// </summary>
        /// <returns>Html string witr embedded styles</returns>
        public static string GetHtmlPage(this PasswordReport passwordReport)
        {
            // With no report, the page is still produced, with empty title, heading and body, so
            // callers always get a whole HTML document back.
            if (passwordReport == null)
            {
                return GetHtmlPage(string.Empty, string.Empty, string.Empty);
            }

            var tables = new List<string>();
            // For a report built from a project, the controllers come from the project; for any
            // other source type, they come from the report's own controller list.
            var listOfControllerInfos = (passwordReport.ReportSourceType == PasswordReportSourceType.Project) ?
                passwordReport.Project.Controllers : passwordReport.ListOfControllers;
            // The user-password section comes first on the page and the admin-password section
            // second, because the tables are added in that order and concatenated in list order
            // later.
            if (passwordReport.IsUserPasswordIncluded)
            {
                // The first row is the column header, Device and Password, built with half-width
                // styled cells but without the border flag, so it takes the default and gets the
                // same bordered class as the data rows.
                var rows = new List<string>
                {
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.Device,halfWidth:true,withStyle:true),
                        GetTableRowCell(AppResources.Password, halfWidth:true, withStyle: true)
                    })
                };
                // One row per controller follows the header, in the order of the controller list;
                // an empty list leaves a table holding only the header row.
                rows.AddRange(listOfControllerInfos.Select((ControllerInfo controllerInfo) =>
                {
                    return GetTableRowUserPassword(controllerInfo);
                }));
                // The section is a centred h2 title over the table; GetTable's noborder flag adds
                // the noborder class to the outer table div.
                var passwordTable = string.Format(
                    "<div><h2 style ='width:100%;text-align:center;'>{0}</h2>{1}</div>",
                    AppResources.UserPassword,
                    GetTable(rows, noBorder: true));
                tables.Add(passwordTable);
            }
            if (passwordReport.IsAdminPasswordIncluded)
            {
                // Same header row as the user section, rebuilt as a separate list so the two
                // tables do not share row strings.
                var rows = new List<string>
                {
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.Device,halfWidth:true,withStyle:true),
                        GetTableRowCell(AppResources.Password, halfWidth:true, withStyle: true)
                    })
                };
                // Admin rows use GetTableRowAdminPassword, so the only difference from the user
                // section is which password each row shows.
                rows.AddRange(listOfControllerInfos.Select((ControllerInfo controllerInfo) =>
                {
                    return GetTableRowAdminPassword(controllerInfo);
                }));
                var passwordTable = string.Format(
                    "<div><h2 style ='width:100%;text-align:center;'>{0}</h2>{1}</div>",
                    AppResources.AdminPassword,
                    GetTable(rows, noBorder: true));
                tables.Add(passwordTable);
            }
            // Project details appear only when the report has a project: its description and
            // street address, each escaped, split by a line break; otherwise the sub-heading is
            // empty.
            var projectInfo = (passwordReport.Project != null) ?
                Utils.EscapeHtml(passwordReport.Project.Description) + "<br/>" + Utils.EscapeHtml(passwordReport.Project.Location.StreetAddress)
                : string.Empty;
            // If neither password flag is set, tables is empty and GetContainer returns an empty
            // div, so the project name and details are dropped from the page as well.
            var contentContainer = GetContainer(tables, Utils.EscapeHtml(passwordReport.Project?.Name), projectInfo);

            // The report's name and description become an h1 and an h3, which the page builder
            // places in the centred header area above the content.
            var reportInfo = string.Format(
                     "<h1>{0}</h1><h3>{1}</h3>",
                     Utils.EscapeHtml(passwordReport.Name),
                     Utils.EscapeHtml(passwordReport.Description));
            // Calls the private three-string overload that wraps title, header and body into the
            // full document with the embedded CSS.
            return GetHtmlPage(AppResources.PasswordReport, reportInfo, contentContainer);
        }
        #endregion

        #region ControllerStatus Report
        /// <summary>
        /// Creates a html string of a report with all styles as style attributes in element
        /// </summary>
        /// <returns>Html string witr embedded styles</returns>
        public static string GetHtmlPage(this ControllerStatusReport controllerStatusReport)
        {
            // Chooses the controllers in the same way as the password report: the project's
            // controllers for project-sourced reports, the report's own list otherwise.
            var listOfControllerInfos = (controllerStatusReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.Project) ?
                controllerStatusReport.Project.Controllers : controllerStatusReport.ListOfControllers;
            // All sections come back as a single list string, one item per controller; the five
            // flags decide which tables each item holds, and the commissionings supply
            // notification and configuration data matched by controller id.
            var controllerAndConfigTable = GetControllerAndConfigTables(
                listOfControllerInfos,
                controllerStatusReport.ListOfCommissionings,
                controllerStatusReport.IsAdminPasswordIncluded, 
                controllerStatusReport.IsUserPasswordIncluded, 
                controllerStatusReport.IsControllerInfoIncluded,
                controllerStatusReport.IsConfigurationParametersIncluded,
                controllerStatusReport.IsControllerNotificationStatusIncluded);
            var reportTitle = string.Format(
                "<h1>{0}</h1><h3>{1}</h3>",
                Utils.EscapeHtml(controllerStatusReport.Name),
                Utils.EscapeHtml(controllerStatusReport.Description));
            // Project description and address are escaped and joined with a line break only when a
            // project is present.
            var projectInfo = (controllerStatusReport.Project != null) ?
                Utils.EscapeHtml(controllerStatusReport.Project.Description) + "<br/>" + Utils.EscapeHtml(controllerStatusReport.Project.Location.StreetAddress)
                : string.Empty;
            // The container gets a one-element list, and GetControllerAndConfigTables always
            // returns at least an empty list wrapper, so the project heading is always shown here,
            // unlike the password report.
            var reportContent = GetContainer(new List<string> {controllerAndConfigTable },
                Utils.EscapeHtml(controllerStatusReport.Project?.Name),
                projectInfo);
            // Uses the controller-status resource string as the page title, with the report name
            // and description as the header.
            return GetHtmlPage(AppResources.ReportControllerStatus,reportTitle, reportContent);
        }
        #endregion

        #region Commissionings Report
        /// <summary>
        /// Creates a html string of a report with all styles as style attributes in element
        /// </summary>
        /// <returns>Html string witr embedded styles</returns>
        public static string GetHtmlPage(this CommissioningReport commissioningReport)
        {
            // Unlike the controller-status report, this walks the report's commissionings directly
            // rather than a controller list, so a controller with several commissionings appears
            // once per commissioning.
            var controllerAndCommissioningTables = GetCommissioningsTables(
                commissioningReport.ListOfCommissionings,
                commissioningReport.IsAdminPasswordIncluded,
                commissioningReport.IsUserPasswordIncluded,
                commissioningReport.IsControllerInfoIncluded,
                commissioningReport.IsConfigurationParametersIncluded,
                commissioningReport.IsControllerNotificationStatusIncluded);

            // Same project sub-heading as the other reports: escaped description and street
            // address, or empty without a project.
            var projectInfo = (commissioningReport.Project != null) ?
                Utils.EscapeHtml(commissioningReport.Project.Description) + "<br/>" + Utils.EscapeHtml(commissioningReport.Project.Location.StreetAddress)
                : "";
            // As in the status report, the one-element list means the container and its project
            // heading are always rendered.
            var contentContainer = GetContainer(
                new List<string> { controllerAndCommissioningTables },
                Utils.EscapeHtml(commissioningReport.Project?.Name),
                projectInfo);


            // The report name becomes an h1 and its description an h3 in the page header.
            var reportInfo = string.Format(
                "<h1>{0}</h1><h3>{1}</h3>",
                Utils.EscapeHtml(commissioningReport.Name),
                Utils.EscapeHtml(commissioningReport.Description));
            return GetHtmlPage(AppResources.ReportCommissionings,reportInfo, contentContainer);
        }

        /// <summary>
        /// Returns one unordered list in which each controller becomes a list item with up to three
        /// tables: controller info, notifications and configuration, in that order. With
        /// addCommissioningDate left at its default of false, the item's h2 stays empty.
        /// </summary>
        private static string GetControllerAndConfigTables(
            List<ControllerInfo> controllerInfos, List<Commissioning> commissionings, 
            bool withAdminPwd, bool withUserPwd, bool withControllerInfo, bool withConfiguration, bool withDeviceNotificationStatus,
            bool addCommissioningDate = false)
        {
            // The list is opened here and closed after the loop, so a null controller list still
            // gives a valid empty list wrapper.
            var tables = "<div><ul>";
            if (controllerInfos != null)
            {
                foreach (ControllerInfo controllerInfo in controllerInfos)
                {
                    // Each controller gets its own table list, so sections never carry over from
                    // one controller to the next.
                    List<string> controllerAndConfigTables = new List<string>();
                    if (withControllerInfo)
                    {
                        // The info rows always include name, description, type and firmware, plus
                        // the admin and user password rows when those flags are set.
                        var controllerInfoTableRows = GetControllerInfoTableRows(controllerInfo, withAdminPwd, withUserPwd);

                        var controllerAndConfigTable = string.Format(
                            "<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>",
                            Utils.EscapeHtml(AppResources.ControllerInfo),
                            GetTable(controllerInfoTableRows, noBorder: true));
                        controllerAndConfigTables.Add(controllerAndConfigTable);
                    }
                    if (withDeviceNotificationStatus)
                    {
                        // The notification data comes from the first commissioning whose
                        // controller id matches; with no match, or no commissionings, the
                        // notification list stays empty.
                        var matchingCommisioning = commissionings?.FirstOrDefault((Commissioning c) => { return c.ControllerInfo.Id == controllerInfo.Id; });
                        List<string> notifications = new List<string>();
                        if (matchingCommisioning != null)
                        {
                            // Error names come first, then the presentation-mode message, then the
                            // motion-detection test message, so the table keeps that order.
                            notifications.AddRange(GetErrorNameAsStrings(matchingCommisioning.ControllerErrors));
                            if (matchingCommisioning.PresentationMode)
                            {
                                notifications.Add(AppResources.NotificationPresentationModeMessage);
                            }
                            if (matchingCommisioning.IsInPirTestMode)
                            {
                                notifications.Add(AppResources.MotionDetectionTestActive);
                            }
                        }
                        // An empty notification list adds no table at all, not even the heading,
                        // so controllers without notifications show no notification section.
                        if (notifications.Count > 0)
                        { 
                            controllerAndConfigTables.Add(GetNotificationsTable(notifications));
                        }
                    }
                    string commissioningDate = "";
                    if (withConfiguration && commissionings != null)
                    {
                        // The configuration comes from the first commissioning with the same
                        // controller id, looked up again here, separately from the notification
                        // lookup.
                        var matchingCommisioning = commissionings.FirstOrDefault((Commissioning c) => { return c.ControllerInfo.Id == controllerInfo.Id; });
                        commissioningDate = (addCommissioningDate) ? $"{AppResources.Commissioning} {matchingCommisioning.Id} {matchingCommisioning.LastModified}" : "";
                        // The null-conditional access lets a controller without a matching
                        // commissioning, or a commissioning without a configuration, skip the
                        // configuration table.
                        var controllerConfig = matchingCommisioning?.Configuration;
                        if (controllerConfig != null && withConfiguration)
                        {
                            controllerAndConfigTables.Add(GetConfigurationTable(controllerConfig));
                        }
                    }
                    // Joins the section tables in the order they were added; an empty list yields
                    // an empty string, leaving an item with only its headings.
                    var allTables = controllerAndConfigTables.Aggregate("", (string current, string table) => { return current + table; });
                    // The h3 shows just the Device label when the info table is shown, since the
                    // name is already in that table; otherwise it appends the escaped name, for
                    // example Device (Hall 2), so the item can still be identified.
                    var controllerWithcontent = string.Format(
                       "<li><h2>{0}</h2><h3>{1}</h3><div>{2}</div></li>",
                       commissioningDate,
                       (withControllerInfo) ? AppResources.Device : AppResources.Device + " (" + Utils.EscapeHtml(controllerInfo.Name) + ") ",
                       allTables);
                    tables += controllerWithcontent;
                }
            }
            tables += "</ul></div>";
            return tables;
        }

        /// <summary>
        /// Mirrors GetControllerAndConfigTables, but each list item is one commissioning, and the
        /// controller info, notifications and configuration all come from that commissioning
        /// instead of a lookup by id.
        /// </summary>
        private static string GetCommissioningsTables(
            List<Commissioning> commissionings,
            bool withAdminPwd, bool withUserPwd, bool withControllerInfo, bool withConfiguration, bool withDeviceNotificationStatus,
            bool addCommissioningDate = false)
        {
            var tables = "<div><ul>";
            if (commissionings != null)
            {
                foreach (Commissioning commissioning in commissionings)
                {
                    List<string> commissioningTables = new List<string>();
                    if (withControllerInfo)
                    {
                        // The controller info comes from the commissioning's own controller, with
                        // password rows added according to the two password flags.
                        var controllerInfoTableRows = GetControllerInfoTableRows(commissioning.ControllerInfo, withAdminPwd, withUserPwd);

                        var controllerInfoTable = string.Format(
                            "<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>",
                            Utils.EscapeHtml(AppResources.ControllerInfo),
                            GetTable(controllerInfoTableRows, noBorder: true));
                        commissioningTables.Add(controllerInfoTable);
                    }
                    if (withDeviceNotificationStatus)
                    {
                        // Notifications are gathered in the same order as in the controller
                        // report: error names, then presentation mode, then motion-detection test
                        // mode.
                        List<string> notifications = new List<string>();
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
                        // No notification heading or table is added when nothing was collected.
                        if (notifications.Count > 0)
                        {
                            commissioningTables.Add(GetNotificationsTable(notifications));
                        }
                    }
                    string commissioningDate = "";
                    // With the configuration flag off, no configuration table is added and the h2
                    // date text stays empty.
                    if (withConfiguration)
                    {
                        commissioningDate = (addCommissioningDate) ? $"{AppResources.Commissioning} {commissioning.Id} {commissioning.LastModified}" : string.Empty;
                        // A commissioning without a configuration is skipped here without a table.
                        var controllerConfig = commissioning?.Configuration;
                        if (controllerConfig != null && withConfiguration)
                        {
                            commissioningTables.Add(GetConfigurationTable(controllerConfig));
                        }
                    }
                    
                    var allTables = commissioningTables.Aggregate("", (string current, string table) => { return current + table; });
                    // The h3 names the commissioning by its id and its LastModified value
                    // formatted with the "F" format string, so each item is identified even when
                    // the controller info table is left out.
                    var commissioningWithCongfig = string.Format(
                       "<li><h2>{0}</h2><h3>{1}</h3><div>{2}</div></li>",
                       commissioningDate,
                       $"{AppResources.Commissioning} {commissioning.Id}     {commissioning.LastModified.ToString("F")}",
                       allTables);
                    tables += commissioningWithCongfig;
                }
            }
            tables += "</ul></div>";
            return tables;
        }
        #endregion

        /// <summary>
        /// Builds a titled table with one row per notification, in the order given; the caller only
        /// calls it with a non-empty list.
        /// </summary>
        private static string GetNotificationsTable(List<string> notifications)
        {
            var nots = new List<string>();
            foreach (var n in notifications)
            {
                // The empty first string adds nothing to the joined row, so each row holds a
                // single half-width cell with the escaped notification text.
                var tableRow = GetTableRow(new List<string>
                    {
                        "",
                        GetTableRowCell(Utils.EscapeHtml(n) ,halfWidth:true, withStyle:true)
                    });
                nots.Add(tableRow);
            }
            // The table sits under a centred h3 with the escaped device-notification-status title,
            // matching the other section headings.
            var notificationTable = string.Format(
                                    "<div><h3 style ='width:100%;text-align:center;'>{0}</h3>{1}</div>",
                                    Utils.EscapeHtml(AppResources.DeviceNotificationStatus),
                                    GetTable(nots, noBorder: true));

            return notificationTable;
        }

        /// <summary>
        /// Returns rows, not a finished table, so callers can wrap them with their own heading;
        /// rows always start with name, description, controller type and firmware version, in that
        /// order.
        /// </summary>
        private static List<string> GetControllerInfoTableRows(ControllerInfo controllerInfo, bool withAdminPwd, bool withUserPwd)
        {
            var controllerInfoTableRows = new List<string>
                {
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(Utils.EscapeHtml(AppResources.DeviceName),halfWidth:true,withStyle:true, withBorder:true),
                        GetTableRowCell(Utils.EscapeHtml(controllerInfo.Name), halfWidth:true, withStyle:true, withBorder:true)
                    }),
                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(Utils.EscapeHtml(AppResources.Description),halfWidth:true,withStyle:true, withBorder:true),
                        GetTableRowCell(Utils.EscapeHtml(controllerInfo.Description), halfWidth:true, withStyle:true, withBorder:true)
                    }),

                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.ControllerType, halfWidth:true, withStyle:true, withBorder:true),
                        GetTableRowCell(Utils.ConvertControllerTypeToName(controllerInfo.Type), halfWidth:true, withStyle:true, withBorder:true)
                    }),

                    GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.FwVersion, halfWidth:true, withStyle:true, withBorder:true),
                        GetTableRowCell(Utils.EscapeHtml(controllerInfo.FwVersion), halfWidth:true, withStyle:true, withBorder:true)
                    })
                };

            // Admin password is added before user password, so with both flags set the table has
            // six rows, and with neither it has four.
            if (withAdminPwd)
            {
                controllerInfoTableRows.Add(
                     GetTableRow(new List<string>
                        {
                            GetTableRowCell(AppResources.AdminPassword, halfWidth:true, withStyle:true, withBorder:true),
                            GetTableRowCell(Utils.EscapeHtml(controllerInfo.AdminPassword), halfWidth:true, withStyle:true, withBorder:true)
                        })
                     );
            }
            if (withUserPwd)
            {
                controllerInfoTableRows.Add(
                     GetTableRow(new List<string>
                        {
                            GetTableRowCell(AppResources.UserPassword, halfWidth:true, withStyle:true, withBorder:true),
                            GetTableRowCell(Utils.EscapeHtml(controllerInfo.UserPassword), halfWidth:true, withStyle:true, withBorder:true)
                        })
                     );
            }

            return controllerInfoTableRows;
        }

        /// <summary>
        /// shared with commission report
        /// </summary>
        /// <returns>The error name as strings.</returns>
        /// <param name="deviceErrors">Device errors.</param>
        public static IEnumerable<string> GetErrorNameAsStrings(byte deviceErrors)
        {
            // Walks every ErrorIndex value in enum order and yields the name of each one whose bit
            // is set in the byte, so names come out in enum order, not in order of occurrence.
            foreach (var index in System.Enum.GetValues(typeof(ErrorIndex)))
            {
                // Each enum value is cast to byte before the bit test, so the test uses the enum's
                // numeric value as Utils.IsBitSet interprets it.
                if (Utils.IsBitSet(deviceErrors, (byte)(ErrorIndex)index))
                {
                    // Because this is an iterator, nothing runs until the result is enumerated;
                    // callers here enumerate it at once through AddRange, so the names reflect the
                    // byte passed at call time.
                    yield return ErrorToStringConverter.GetErrorNameAsStrings((ErrorIndex)index);
                }
            }
        }

        /// <summary>
        /// Builds the configuration table with rows that depend on controller type and on which
        /// features are switched on. For example, a Switch controller with daylight regulation on
        /// and motion detection and standby off gets eight rows: name, regulation active, switch-on
        /// limit, automatic switch-off, motion detection, standby, state after power failure and
        /// push-button behaviour.
        /// </summary>
        private static string GetConfigurationTable(Configuration configuration)
        {
            var configTableRows = new List<string>();
            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(Utils.EscapeHtml(AppResources.ConfigurationName),halfWidth:true,withStyle:true, withBorder:true),GetTableRowCell(Utils.EscapeHtml(configuration.Name),halfWidth:true,withStyle:true, withBorder:true)
            }));

            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(AppResources.LightRegulation + " " + AppResources.Active, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell((configuration.DayLightRegulation) ? AppResources.Yes : AppResources.No,halfWidth:true,withStyle:true, withBorder:true)
            }));
            // With daylight regulation on, the regulation value is shown for DALI-family
            // controllers and, under the switch-on-limit label, for switch controllers; other
            // types show only the automatic switch-off row.
            if (configuration.DayLightRegulation)
            {
                // Dali, DaliEcoBt and DaliBt are handled as one family throughout this method;
                // each check lists all three types.
                if (configuration.Type == ControllerType.Dali || configuration.Type == ControllerType.DaliEcoBt || configuration.Type == ControllerType.DaliBt)
                {
                    configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.RegulationValue, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(configuration.RegulationValue+" %",halfWidth:true,withStyle:true, withBorder:true)
                }));
                }
                else if (configuration.Type == ControllerType.Switch)
                {
                    configTableRows.Add(GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.SwitchOnLimit, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(configuration.RegulationValue+" %",halfWidth:true,withStyle:true, withBorder:true)
                    }));
                }
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.AutoSwitchOff, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell((configuration.LsAutomaticSwitchOff) ? AppResources.Yes : AppResources.No,halfWidth:true,withStyle:true, withBorder:true)
                }));
            }
            else
            {
                // With daylight regulation off, only DALI-family controllers show the start mode
                // and switch-on level; the stored switch-on mode is cast to SwitchOnModeState to
                // get its display text.
                if (configuration.Type == ControllerType.Dali || configuration.Type == ControllerType.DaliEcoBt || configuration.Type == ControllerType.DaliBt)
                {
                    configTableRows.Add(GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.StartWith, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertSwitchOnModeToString((SwitchOnModeState)configuration.SwitchOnMode),halfWidth:true,withStyle:true, withBorder:true)
                    }));
                    configTableRows.Add(GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.SwitchOnLevel, halfWidth:true, withStyle:true, withBorder:true),
                        GetTableRowCell(configuration.SwitchOnLevel+" %",halfWidth:true,withStyle:true, withBorder:true)
                    }));
                }
            }

            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(AppResources.MotionDetection + " " + AppResources.Active, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell((configuration.MotionDetection) ? AppResources.Yes : AppResources.No,halfWidth:true,withStyle:true, withBorder:true)
            }));
            // The switch-off delay and automatic switch-on rows are shown only when motion
            // detection is active.
            if (configuration.MotionDetection)
            {
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.SwitchOffDelay, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertSwitchoffDelayTimeValueToString(configuration.SwitchOffDelayTime),halfWidth:true,withStyle:true, withBorder:true)
                }));
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.AutomaticSwitchOn, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell((configuration.MdAutomaticSwitchOn) ? AppResources.Yes : AppResources.No,halfWidth:true,withStyle:true, withBorder:true)
                }));
            }
            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(AppResources.ActivateStandbyLevel, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell((configuration.StandByLevelState) ? AppResources.Yes : AppResources.No,halfWidth:true,withStyle:true, withBorder:true)
            }));
            // With standby active, the standby level in percent is shown only for DALI-family
            // controllers, but the standby time is shown for every type and formatted by a
            // converter that can render an infinite value.
            if (configuration.StandByLevelState)
            {
                if (configuration.Type == ControllerType.Dali || configuration.Type == ControllerType.DaliEcoBt || configuration.Type == ControllerType.DaliBt)
                {
                    configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.StandByLevel, halfWidth:true, withStyle:true, withBorder:true),
                    GetTableRowCell(configuration.StandByLevel+" %",halfWidth:true,withStyle:true, withBorder:true)
                }));
                }
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.StandByTime, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertPirValueWithInfiniteToString(configuration.StandByTime),halfWidth:true,withStyle:true, withBorder:true)
                }));
            }
            // State after power failure and push-button behaviour are shown for every controller
            // type, whatever features are switched on.
            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(AppResources.StateAfterPowerFailure, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertStateAfterPowerFailureValueToString(configuration.StateAfterPowerFailure),halfWidth:true,withStyle:true, withBorder:true)
            }));
            configTableRows.Add(GetTableRow(new List<string>
            {
                GetTableRowCell(AppResources.PushButtonBehaviour, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertPushbuttonBehaviourToString(configuration.PushButtonBehaviour),halfWidth:true,withStyle:true, withBorder:true)
            }));

            // Maximum and minimum light levels are shown in percent for all three DALI-family
            // types.
            if (configuration.Type == ControllerType.Dali || configuration.Type == ControllerType.DaliEcoBt || configuration.Type == ControllerType.DaliBt)
            {
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.MaxLightLevel, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(configuration.MaxLightLevel+" %",halfWidth:true,withStyle:true, withBorder:true)
                }));
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.MinLightLevel, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(configuration.MinLightLevel+" %",halfWidth:true,withStyle:true, withBorder:true)
                }));
            }
            // Tunable-white settings exist only for DaliEcoBt and DaliBt, not plain Dali; a
            // detection mode of 0 hides the maximum and minimum colour temperature rows, which are
            // otherwise shown in kelvin.
            if (configuration.Type == ControllerType.DaliEcoBt || configuration.Type == ControllerType.DaliBt)
            {
                configTableRows.Add(GetTableRow(new List<string>
                {
                    GetTableRowCell(AppResources.TwDetectionMode, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertTwDetectionModeValueToString(configuration.TwDetectionMode),halfWidth:true,withStyle:true, withBorder:true)
                }));
                if(configuration.TwDetectionMode != 0)
                {
                    configTableRows.Add(GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.MaxTwLevel, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertKelvinString(configuration.MaxTwLevel),halfWidth:true,withStyle:true, withBorder:true)
                    }));
                    configTableRows.Add(GetTableRow(new List<string>
                    {
                        GetTableRowCell(AppResources.MinTwLevel, halfWidth:true, withStyle:true, withBorder:true),GetTableRowCell(Utils.ConvertKelvinString(configuration.MinTwLevel),halfWidth:true,withStyle:true, withBorder:true)
                    }));
                }
            }

            // Wraps the rows under a centred h3 heading in a noborder table; the heading text is
            // placed without escaping.
            var configTable = "<div><h3 style ='width:100%;text-align:center;'>" + AppResources.Configuration + "</h3>" + GetTable(configTableRows, noBorder: true) + "</div>";
            return configTable;
        }

        /// <summary>
        /// Wraps the tables into a container element
        /// </summary>
        /// <returns>Html string with container</returns>
        /// <param name="tables">Html string with embedded styles</param>
        /// <param name="tableHeader"> Header of table</param>
        /// <param name="tableDescription">Description of table</param>
        private static string GetContainer(List<string> tables, string tableHeader = "", string tableDescription = "")
        {
            // An empty or null table list returns an empty div, which also drops the header and
            // description.
            if (tables == null || tables.Count == 0)
            {
                return "<div></div>";
            }
            // Concatenates the tables in list order into one body string.
            var tablesAsString = tables.Aggregate("", (string current, string table) => { return current + table; });

            // The header goes into an h2 and the description into an italic h3; both are inserted
            // as given, so callers pass already escaped text.
            var container = string.Format(@"
            <div>
               <h2>{0}</h2>
               <p><h3><i>{1}</i></h3></p>
               <div>{2}</div>
            </div>",
                tableHeader,
                tableDescription,
                tablesAsString);
            return container;
        }

        /// <summary>
        /// Creates a table
        /// </summary>
        /// <returns>Html string with table element</returns>
        /// <param name="tableRows">Html string with rows</param>
        private static string GetTable(List<string> tableRows, bool noBorder = false)
        {
            // A null or empty row list yields an empty div instead of an empty table wrapper.
            if (tableRows == null || tableRows.Count == 0)
            {
                return "<div></div>";
            }
            var tableRowsAsString = tableRows.Aggregate("", (string current, string tableRow) => { return current + tableRow; });
            // The noborder flag adds the noborder class next to table, and the embedded CSS uses
            // that class to remove the outer border.
            var tableStyle = (noBorder) ? "table noborder" : "table";

            var table = string.Format(@"
            <div class='{0}'>
                   {1}
            </div>",
                tableStyle,
                tableRowsAsString);
            return table;
        }

        /// <summary>
        /// Creates a table row
        /// </summary>
        /// <returns>Html string with div with class tableRow</returns>
        /// <param name="rowCells">Row cells.</param>
        private static string GetTableRow(List<string> rowCells)
        {
            // An empty or null cell list yields a bare empty div instead of a row.
            if (rowCells == null || rowCells.Count == 0)
            {
                return "<div></div>";
            }
            // Cells are concatenated in list order into the tableRow div, which the CSS displays
            // as a table row.
            var rowCellsAsString = rowCells.Aggregate("", (string current, string rowCell) => { return current + rowCell; });

            var tableRow = string.Format(@"
            <div class='tableRow'>
                    {0}
            </div>",
                rowCellsAsString);
            return tableRow;
        }

        /// <summary>
        /// Creates a table cell
        /// </summary>
        /// <returns>Html string with div class tableRowCell/tableRowCellHalf</returns>
        /// <param name="cellContent">Content string.</param>
        /// <param name="halfWidth">If set to <c>true</c> half width.</param>
        /// <param name="withStyle">If set to <c>true</c> with style.</param>
        /// <param name="withBorder">If set to <c>true</c> with border.</param>
        private static string GetTableRowCell(string cellContent, bool halfWidth = false, bool withStyle = true, bool withBorder = true, bool bold = false)
        {
            var divClass = "";
            if (withStyle)
            {
                // The class is chosen from the two flags: half width with border gives
                // tableRowHalfCell, half width without border gives tableRowCellHalfNoBorder, full
                // width with border gives tableRowCell, and full width without border gives
                // tableRowCellNoBorder.
                var tableCellStyle = (halfWidth) ? ((withBorder) ? "tableRowHalfCell" : "tableRowCellHalfNoBorder") : ((withBorder) ? "tableRowCell" : "tableRowCellNoBorder");
                // The bold class is appended after a space, so a non-bold cell keeps a trailing
                // space inside the quotes; for example, content x with halfWidth gives <div
                // class='tableRowHalfCell '>x</div>.
                divClass = "class='" + tableCellStyle + " " + (bold? "bold":"") + "'";
            }
            // Without styling the class attribute is empty, giving <div >content</div>; the
            // content itself is inserted as given, so escaping is up to the caller.
            var tableRowCell = string.Format(@"<div {0}>{1}</div>",
                divClass,
                cellContent);
            return tableRowCell;
        }

        /// <summary>
        /// Creates a html content in header tags
        /// </summary>
        /// <returns>Html header tag as string</returns>
        /// <param name="htmlTitle">Html title.</param>
        /// <param name="content">Content.</param>
        private static string GetHtmlPage(string htmlTitle, string contentHeader, string content)
        {
            // The CSS is kept in its own string and passed to string.Format as an argument, so its
            // curly braces are not read as format placeholders, which would make the call throw a
            // FormatException.
            string cssRules = @"
                    .contentHeader{text-align:center;width:100%;}
                    .table{display:table;width:100%;border-spacing:3px;border-collapse: separate;border:1px solid #dcdcdc;margin-bottom:10px;}
                    .tableHeading{background-color:#EEE;display:table-header-group;font-weight:bold;}
                    .tableRow{display:table-row;}
                    .tableRowCell{border-bottom:1px solid #dcdcdc;display:table-cell;width:100%;}
                    .tableRowCell .tableRowCellNoBorder{border:0px}
                    .tableRowHalfCell{border-bottom:1px solid #dcdcdc;display:table-cell;padding:5px 5px 5px 5px;width:50%;}
                    .tableRowCellHalf .tableRowCellHalfNoBorder{border:0px}
                    .bold{font-weight:bold}
                    .noborder{border:0px;}
                    .border{border:1px solid #dcdcdc;}";
            // Puts the title in the head, the style block after it, the content header in an h1
            // inside a borderless one-cell table row, and the content in a plain div in the body.
            var htmlPage = string.Format(@"
                    <!DOCTYPE html>
                    <html>
                        <head>
                            <meta charset='utf-8'/>
                            <title>{0}</title>
                            <style>{1}</style>
                        </head>
                        <body>
                            <div class='contentHeader'>
                                <div class='table noborder'>
                                    <div class='tableRow'>
                                         <div class='tableRowCellNoBorder'><h1>{2}</h1></div>
                                    </div>
                                </div>
                            </div>
                            <div>
                            {3}
                            </div>
                        </body>
                    </html>",
                htmlTitle,
                cssRules,
                contentHeader,
                content);

            // Returns the whole document as one string, with no external files or stylesheets
            // needed to display it.
            return htmlPage;
        }

    }
}
