/*
 * Registers the add-in's ribbon UI at Revit startup: a tab, an export panel, a pulldown button
 * with its icon, and under it a push button that runs ExportCommand.
 */
using Autodesk.Revit.UI;
using Rvt2Json.App.Properties;
using Rvt2Json.App.Methods.Images;


namespace Rvt2Json.App
{
    public class RvtToJson_App: IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication a)
        {
            // код для создания кастомного таба 
            string myTabName = "Ромашка";
            string myPanelName = "Экспорт";
            try
            {
                // GetRibbonPanels throws when the tab does not exist, so the catch creates the tab
                // only when it is missing.
                a.GetRibbonPanels(myTabName);
            }
            catch
            {
                a.CreateRibbonTab(myTabName);
            }
            // A new panel is created on every startup, whether or not the tab already existed.
            RibbonPanel ribbonPanel = a.CreateRibbonPanel(myTabName, myPanelName);
            ribbonPanel.Name = myPanelName;
            ribbonPanel.Title = myPanelName;
            PulldownButtonData pullbtndt = new PulldownButtonData("Экспорт", "Ромашка");
            PulldownButton pullButton = ribbonPanel.AddItem(pullbtndt) as PulldownButton;
            var largeImage = ImageMethods.GetIconSource(Resources.BRU_Revit);
            
            pullButton.LargeImage = largeImage;
            pullButton.ToolTip = "Плагины Ромашки";

            string buttonTitle = "Экспорт в JSON";
            // The command is bound by the executing assembly's path and ExportCommand's full type
            // name, which Revit uses to load and run the class when the button is pressed.
            PushButtonData data = new PushButtonData(
                     buttonTitle,
                     buttonTitle,
                     System.Reflection.Assembly.GetExecutingAssembly().Location,
                     typeof(ExportCommand).FullName
                     );
            PushButton button = pullButton.AddPushButton(data);

            button.ToolTip = "Экспорт данных из файла в формате JSON";
            var i_largeImage = ImageMethods.GetIconSource(Resources.JsonLogo);

            button.LargeImage = i_largeImage;
            // The small image is a thumbnail derived from the same JSON icon used as the large
            // image.
            button.Image = ImageMethods.Thumbnail(i_largeImage);
            return Result.Succeeded;
        }
    }

}
