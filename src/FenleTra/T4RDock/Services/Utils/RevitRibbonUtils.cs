/*
 * Reads the live ribbon from ComponentManager.Ribbon to find the panels that belong to an app. It
 * also detects which tabs and panels have appeared since an earlier snapshot.
 * CollectCurrentTabNamesAndPanelIds builds that snapshot as a map from tab Id to panel Source Ids.
 * CollectDifferenceTabNamesAndPanelIds compares a stored snapshot with a fresh one. Find matches
 * tabs by Id and panels by several Id and title rules.
 */
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Services.Utils
{
    public static class RevitRibbonUtils
    {
        /// <summary>
        /// Finds the specified tab name.
        /// </summary>
        /// <param name="tabName">Name of the tab - TabIds seperated by ";;;".</param>
        /// <param name="panelName">Name of the panel - PanelIds seperated by ";;;" .</param>
        /// <param name="appName">Name of the application.</param>
        /// <returns></returns>
        public static List<Tuple<RibbonTab, List<RibbonPanel>>> Find(string tabName, string panelName, string appName)
        {
            List<Tuple<RibbonTab, List<RibbonPanel>>> found = new List<Tuple<RibbonTab, List<RibbonPanel>>>();
            var control = ComponentManager.Ribbon;
            // A tabName of "A;;;B" becomes ["A","B"]. A null argument throws here, since nothing
            // in Find catches it.
            var tabNameList = tabName.Split(new[] { ";;;" }, StringSplitOptions.None).ToList<string>();
            var panelNameList = panelName.Split(new[] { ";;;" }, StringSplitOptions.None).ToList<string>();
            foreach (var tab in control.Tabs)

            {
                // Tab Ids are compared exactly and case-sensitively against every listed Id.
                if (tabNameList.Any(x => x == tab.Id))
                {

                    List<RibbonPanel> panels = new List<RibbonPanel>();

                    foreach (var ribbonPanel in tab.Panels)
                    {
                        // A panel qualifies if any of these holds. Its Id is listed, or its Id is
                        // "CustomCtrl_%" plus the first tab and first panel entries, such as
                        // "CustomCtrl_%A%P1". Its title equals appName or the whole unsplit
                        // panelName. Or appName and the title both contain "Truss", or both
                        // contain "MEP".
                        if (panelNameList.Any(x => x == ribbonPanel.Source.Id) ||
                            ribbonPanel.Source.Id == "CustomCtrl_%" + tabNameList[0] + "%" + panelNameList[0] ||
                            (ribbonPanel.Source.Title == appName) ||
                            (ribbonPanel.Source.Title == panelName)
                            || (appName.Contains("Truss") && ribbonPanel.Source.Title.Contains("Truss"))
                            || (appName.Contains("MEP") && ribbonPanel.Source.Title.Contains("MEP"))
                            )
                        {
                            panels.Add(ribbonPanel);
                        }
                    }
                    // Tabs where no panel passes the rules are left out, so an empty result means
                    // nothing matched.
                    if(panels != null && panels.Count > 0)
                    {
                        found.Add(new Tuple<RibbonTab, List<RibbonPanel>>(tab, panels));
                    }
                }
            }
            return found;
        }

        public static Dictionary<string,List<string>> CollectDifferenceTabNamesAndPanelIds(Dictionary<string,List<string>> existingRibbons)
        {
            try
            {
                // A null or empty snapshot, an empty current ribbon, or any exception yields null
                // rather than an empty dictionary.
                if(existingRibbons != null && existingRibbons.Count > 0)
                {

                    Dictionary<string, List<string>> differences = new Dictionary<string, List<string>>();
                    var currentRevitTabs = CollectCurrentTabNamesAndPanelIds();
                    if(currentRevitTabs !=null && currentRevitTabs.Count > 0)
                    {
                        foreach (var currentRevitTab in currentRevitTabs)
                        {
                            // A tab that is missing from the snapshot is reported with a copy of
                            // all its panel Ids.
                            if (!existingRibbons.ContainsKey(currentRevitTab.Key))
                            {
                                differences.Add(currentRevitTab.Key, currentRevitTab.Value.Select(x => x).ToList());
                                continue;
                            }
                            // Only additions are counted, so tabs or panels removed since the
                            // snapshot are not reported. Example: a snapshot of {T1:[P1]} and a
                            // ribbon of {T1:[P1,P2], T2:[P3]} give {T1:[P2], T2:[P3]}. A null list
                            // in the snapshot makes Any throw, and the result is null.
                            var diffPanelIds = currentRevitTab.Value.FindAll(x => !existingRibbons[currentRevitTab.Key].Any(e => e == x));
                            // Tabs with no new panels are left out of the result.
                            if (diffPanelIds != null && diffPanelIds.Count > 0)
                            {
                                if (!differences.ContainsKey(currentRevitTab.Key))
                                {
                                    differences.Add(currentRevitTab.Key, new List<string>());
                                }
                                foreach( var panelId in diffPanelIds)
                                {
                                    if(!differences[currentRevitTab.Key].Any(x => x == panelId))
                                    {
                                        differences[currentRevitTab.Key].Add(panelId);
                                    }
                                    
                                }
                            }
                        }
                       return differences;
                    }
                    
                }
            }
            catch { }
            return null;
        }
        public static Dictionary<string, List<string>> CollectCurrentTabNamesAndPanelIds()
        {
            try
            {
                Dictionary<string,List<string>> returnData = new Dictionary<string, List<string>>();
                foreach (var tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
                {
                    // Duplicate tab Ids merge into one entry, and each panel Id is kept once, in
                    // ribbon order.
                    if (!returnData.ContainsKey(tab.Id)) returnData.Add(tab.Id,new List<string>());
                    if (returnData[tab.Id] == null) returnData[tab.Id] = new List<string>();
                    foreach (var ribbonPanel in tab.Panels)
                    {  
                        if (!returnData[tab.Id].Any(x => x == ribbonPanel.Source.Id))
                        {
                            returnData[tab.Id].Add(ribbonPanel.Source.Id);
                        }
                    }
                }
                return returnData; 
            }
            catch { }
            // Any failure while reading the ribbon returns null instead of a partial map.
            return null;

        }
    }
}
