// Stand-in for the game's Unity scenes (Unity player): each scene in the build order, with its root objects and their components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Player
{
    public static class SceneTable
    {
        /// <summary>
        /// Scene name, then its root objects: each a list of component class names. An entry starting with '>' is an
        /// inactive child, one starting with '/' an active child, one starting with '*' a prefab the scene refers to (a prefab
        /// asset, copied when used); a name with a '/' in it is a path ("/Name/", "/Parent/Child" under an earlier child)
        /// that only names the object (so does a prefab's name ending in '/'); '+' joins the components of one object;
        /// "(Field=value)" after a class name is a value the scene sets on that component, "({...})" its fields as a
        /// prefab writes them (a reference to a scene object by its path below the root object). A root "@Bundle/Path/Asset" is
        /// the prefab of that name in that bundle file (the scene's own map data), copied into the scene; "(Field=value)" after
        /// it sets that field on the copy's root component that has it; ">@Bundle/Path/Asset" ("/@...") is such a copy as an
        /// inactive (active) child.
        /// </summary>
        /// <summary>A UI object's place that stretches over its parent's whole rectangle.</summary>
        private const string Stretched = "RectTransform({\"anchorMin\": {\"x\": 0, \"y\": 0}, \"anchorMax\": {\"x\": 1, \"y\": 1}, \"sizeDelta\": {\"x\": 0, \"y\": 0}})";

        /// <summary>The windows' canvas, drawn over the scene's own: a root a layer, each over the whole screen, the later over the earlier.</summary>
        private static readonly string[] WindowLayers =
        {
            "MapWindowManager({\"MapWindowsRoot\": \"Map\", \"DispatchWindowsRoot\": \"Dispatch\", \"DefaultWindowsRoot\": \"Default\", \"AffairsWindowsRoot\": \"Affairs\", \"TopWindowsRoot\": \"Top\", " +
                "\"OverlayWindowsRoot\": \"Overlay\", \"OverlayTopWindowsRoot\": \"OverlayTop\", \"ExtraLayerWindowsRoot\": \"ExtraLayer\"})+Canvas({\"m_SortingOrder\": 10})",
            "/Map/+" + Stretched, "/Dispatch/+" + Stretched, "/Default/+" + Stretched, "/Affairs/+" + Stretched, "/Top/+" + Stretched, "/Overlay/+" + Stretched, "/OverlayTop/+" + Stretched, "/ExtraLayer/+" + Stretched,
        };

        private static readonly string[][][] Table =
        {
            new[]
            {
                new[] { "Startup" },
                new[] { "ManagersObject", ">InputManager", ">MusicManager({\"MusicSource\": \"MusicManager\"})+AudioSource({\"outputAudioMixerGroup\": \"Music\"})", ">SoundEffectManager", ">ScreenFade({\"CanvasGroup\": \"ScreenFade\", \"Overlay\": \"ScreenFade/Overlay\"})+Animator+CanvasGroup({\"interactable\": false, \"blocksRaycasts\": false})+Canvas({\"m_SortingOrder\": 100})", "/ScreenFade/Overlay+" + Stretched + "+UnityEngine.UI.Image",
                    ">ScreenFade/FullScreenMessage+FullScreenMessageWindow({\"MessageText\": \"ScreenFade/FullScreenMessage/Message\", \"Option1Button\": \"ScreenFade/FullScreenMessage/Option1Button\", \"Option1Text\": \"ScreenFade/FullScreenMessage/Option1Button/Text\", \"Option2Button\": \"ScreenFade/FullScreenMessage/Option2Button\", \"Option2Text\": \"ScreenFade/FullScreenMessage/Option2Button/Text\"})", "/ScreenFade/FullScreenMessage/Message+TMPro.TextMeshProUGUI",
                    "/ScreenFade/FullScreenMessage/Option1Button+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"ScreenFade/FullScreenMessage\", \"m_TargetAssemblyTypeName\": \"FullScreenMessageWindow\", \"m_MethodName\": \"SelectOption\", \"m_Mode\": 3, \"m_Arguments\": {\"m_IntArgument\": 1}}]}})", "/ScreenFade/FullScreenMessage/Option1Button/Text+TMPro.TextMeshProUGUI",
                    "/ScreenFade/FullScreenMessage/Option2Button+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"ScreenFade/FullScreenMessage\", \"m_TargetAssemblyTypeName\": \"FullScreenMessageWindow\", \"m_MethodName\": \"SelectOption\", \"m_Mode\": 3, \"m_Arguments\": {\"m_IntArgument\": 2}}]}})", "/ScreenFade/FullScreenMessage/Option2Button/Text+TMPro.TextMeshProUGUI",
                    ">CustomCursor", ">EventSystem+RewiredStandaloneInputModule", ">BugReportUploader", ">PauseMenuActivator",
                    ">VibrationManager({\"Vibrations\": [" +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 1}, {\"time\": 0.5, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 1}, {\"time\": 0.5, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.6}, {\"time\": 0.3, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.6}, {\"time\": 0.3, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 0.2, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 0.2, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.5}, {\"time\": 0.5, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.5, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.5, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.5}, {\"time\": 0.5, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.6}, {\"time\": 0.4, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.4, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 1, \"value\": 0.3}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.1}, {\"time\": 1, \"value\": 0.1}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.2}, {\"time\": 1, \"value\": 0.2}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.4}, {\"time\": 1, \"value\": 0.4}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 0.15, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.2}, {\"time\": 0.15, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.15, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 0.15, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.5}, {\"time\": 0.25, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.5}, {\"time\": 0.25, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.4}, {\"time\": 0.4, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.6}, {\"time\": 0.4, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.8}, {\"time\": 0.2, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 1}, {\"time\": 0.2, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.2}, {\"time\": 0.15, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.2}, {\"time\": 0.15, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.3}, {\"time\": 0.2, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.4}, {\"time\": 0.2, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 1}, {\"time\": 0.8, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 1}, {\"time\": 0.8, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.9}, {\"time\": 0.5, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.9}, {\"time\": 0.5, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0.9}, {\"time\": 0.6, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.7}, {\"time\": 0.6, \"value\": 0}]}}, " +
                    "{\"Low\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.1, \"value\": 0}]}, \"High\": {\"keys\": [{\"time\": 0, \"value\": 0.2}, {\"time\": 0.1, \"value\": 0}]}}" +
                    "]})",
                    ">BugReportButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"BugReportWindow\", \"m_TargetAssemblyTypeName\": \"BugReportWindow\", \"m_MethodName\": \"Show\"}]}})+BugReportButton", ">@ui/BugReportWindow", ">ScreenshotGrabber",
                },
                new[] { "GameStartup" },
            },
            new[] { new[] { "SplashScreen" }, new[] { "GameSplashScreen" }, new[] { "BuildVersionOverlay" } },
            new[] { new[] { "MainMenu" }, new[] { "MainMenu({\"ContinueButton\": \"ContinueButton\", \"LoadButton\": \"LoadButton\"})",
                    "/NewGameButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"NewGame\"}]}})", "/ContinueButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"Continue\"}]}})", "/LoadButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"ShowCalendar\"}]}})",
                    "/OptionsButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"ShowOptions\"}]}})", "/CreditsButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"LoadCredits\"}]}})", "/ExitButton/+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"MainMenu\", \"m_MethodName\": \"ExitGame\"}]}})" },
                WindowLayers, new[] { "VersionNumberObject({\"Text\": \"Version\"})", "/Version/+TMPro.TextMeshProUGUI" },
                new[] { "UpdateDataButton({\"Text\": \"Label\"})+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"UpdateDataButton\", \"m_MethodName\": \"UpdateData\"}]}})", "/Label/+TMPro.TextMeshProUGUI" } },
            new[] { new[] { "ColdOpen" }, new[] { "@Scenes/coldopen/TacticsMap" }, WindowLayers },
            new[] { new[] { "DayStart" }, new[] { "DayStartScreen" }, WindowLayers },
            new[] { new[] { "ShiftStart" }, new[] { "ShiftStartScreen" }, WindowLayers },
            new[] { new[] { "InvestigationMorning" }, new[] { "Canvas", "/InvestigationMorningUI", "/MapTopPanel", "/MapTopPanel/Money+MoneyInTopPanel({\"Money\": \"MapTopPanel/Money/Money\", \"Change\": \"MapTopPanel/Money/Change\", \"Animator\": \"MapTopPanel/Money\", \"blurEffect\": null})+Animator", "/MapTopPanel/Money/Money+TMPro.TextMeshProUGUI", ">MapTopPanel/Money/Change+TMPro.TextMeshProUGUI", "/MenuButton/+TopButtonsBase+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"MapTopPanel\", \"m_TargetAssemblyTypeName\": \"MapTopPanel\", \"m_MethodName\": \"ShowMenu\"}]}})", "/OverlayCardList", "*ResourceCard({\"SniperCard\": null})+Button" }, WindowLayers },
            new[] { new[] { "FoodDelivery" }, new[] { "Canvas", "/FoodDeliveryScreen", "/OverlayCardList",
                "*ResourceCard({\"SniperCard\": null})+Button" }, WindowLayers },
            new[] { new[] { "RadioRoom" }, new[] { "RadioRoom" }, WindowLayers },
            new[]
            {
                new[] { "VinylRoom" },
                new[] { "VinylRoom({\"CoversGroup\": \"Covers\", \"Covers\": [\"Covers/Cover0\", \"Covers/Cover1\", \"Covers/Cover2\"], \"GoToMapButton\": \"GoToMap\", \"GoToMapButtonGroup\": \"GoToMap\"})",
                    "/GoToMap/+CanvasGroup+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"VinylRoom\", \"m_MethodName\": \"GoToMap\"}]}})", "/Covers/+CanvasGroup", "/Covers/Cover0+UnityEngine.UI.Image+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"VinylRoom\", \"m_MethodName\": \"OnCoverSelected\", \"m_Mode\": 3, \"m_Arguments\": {\"m_IntArgument\": 0}}]}})", "/Covers/Cover1+UnityEngine.UI.Image+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"VinylRoom\", \"m_MethodName\": \"OnCoverSelected\", \"m_Mode\": 3, \"m_Arguments\": {\"m_IntArgument\": 1}}]}})", "/Covers/Cover2+UnityEngine.UI.Image+UnityEngine.UI.Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"VinylRoom\", \"m_MethodName\": \"OnCoverSelected\", \"m_Mode\": 3, \"m_Arguments\": {\"m_IntArgument\": 2}}]}})" },
                WindowLayers,
            },
            new[]
            {
                new[] { "Map" },
                new[] { "DayManager" }, new[] { "Map", "*MapPin({\"Sprites\": [\"PinCrime\", \"PinCrimeWarning\", \"PinCrimeCritical\"]})+Button+Animator" }, new[] { "MapCameraController" },
                new[]
                {
                    "MapRoutePlanner({\"StartNode\": \"Nodes/Station\", \"NodesRoot\": \"Nodes\", \"RoutesRoot\": \"Routes\", \"Connections\": [{\"NodeIndex1\": 0, \"NodeIndex2\": 1}, {\"NodeIndex1\": 1, \"NodeIndex2\": 2}, {\"NodeIndex1\": 1, \"NodeIndex2\": 3}]})+RectTransform",
                    "/Nodes/", "/Nodes/Station+RectTransform({\"localPosition\": {\"x\": -3}})+UnityEngine.UI.Image", "/Nodes/Crossing+UnityEngine.UI.Image",
                    "/Nodes/East+RectTransform({\"localPosition\": {\"x\": 3}})+UnityEngine.UI.Image", "/Nodes/North+RectTransform({\"localPosition\": {\"y\": 3}})+UnityEngine.UI.Image",
                    ">Head/+RouteHead({\"LightObject\": \"Head/Light\"})", "/Head/Light/+UnityEngine.UI.Image", "/Head/Light/Glow+UnityEngine.Light",
                    "/Routes/", "/Routes/Road0+RouteEdgeObject({\"Lines\": [\"Routes/Road0\"]})+UnityEngine.UI.Image", "/Routes/Road1+RouteEdgeObject({\"Lines\": [\"Routes/Road1\"]})+UnityEngine.UI.Image", "/Routes/Road2+RouteEdgeObject({\"Lines\": [\"Routes/Road2\"]})+UnityEngine.UI.Image",
                },
                new[] { "MapSoundManager" }, new[] { "CameraBlurController" }, WindowLayers,
                new[] { "Map3DDayNightCycle({\"LightingAnimator\": \"Lighting\", \"Snow\": \"Snow\", \"Map3D\": \"Map3D\", \"Map2D\": \"Map2D\"})", "/Lighting/+Animator", "/Snow/+AudioSource+ParticleSystem+SpriteRenderer+SnowManager({\"SnowAudioSource\": \"Snow\", \"Particle\": \"Snow\", \"SkyColorImage\": \"Snow\"})", "/Map3D/", "/Map2D/", "/SnowOverlay/+UnityEngine.UI.Image+LocationSnowOverlay({\"Image\": \"SnowOverlay\"})" },
                new[] { "Canvas", "/MapUIManager", "/MapTopPanel", "/MapTopPanel/Money+MoneyInTopPanel({\"Money\": \"MapTopPanel/Money/Money\", \"Change\": \"MapTopPanel/Money/Change\", \"Animator\": \"MapTopPanel/Money\", \"blurEffect\": null})+Animator", "/MapTopPanel/Money/Money+TMPro.TextMeshProUGUI", ">MapTopPanel/Money/Change+TMPro.TextMeshProUGUI", "/MenuButton/+TopButtonsBase+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"MapTopPanel\", \"m_TargetAssemblyTypeName\": \"MapTopPanel\", \"m_MethodName\": \"ShowMenu\"}]}})", "/EndTheDayButton+Button", "/CallList", "*CallListItem+Button", "/MessageList", "*MessageListItem+Button", "/MapCardList", "/OverlayCardList", "*ResourceCard({\"SniperCard\": null})+Button",
                    "*SniperCard/+ResourceCard({\"slotType\": \"Sniper\", \"EmployeeCard\": null})+Button" },
                new[] { "Canvas", "/AffairsButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"AffairsButton\", \"m_TargetAssemblyTypeName\": \"AffairsButton\", \"m_MethodName\": \"OpenAffairsScreen\"}]}})", "/TradeButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"TradeButton\", \"m_TargetAssemblyTypeName\": \"TradeButton\", \"m_MethodName\": \"OpenTradeWindow\"}]}})", "/FriendButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"FriendButton\", \"m_TargetAssemblyTypeName\": \"FriendButton\", \"m_MethodName\": \"ShowFriendWindow\"}]}})" },
            },
            new[]
            {
                new[] { "MapOld" },
                new[]
                {
                    "OldMapManager({\"PinPositionOnMap\": \"PinPosition\"})+RectTransform",
                    ">OldMapPin+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"OldMapManager\", \"m_MethodName\": \"OnCallItemClick\"}]}})",
                    "/PinPosition/+RectTransform({\"localPosition\": {\"y\": 3}})",
                },
                new[]
                {
                    "MapRoutePlanner({\"StartNode\": \"Nodes/Station\", \"NodesRoot\": \"Nodes\", \"RoutesRoot\": \"Routes\", \"Connections\": [{\"NodeIndex1\": 0, \"NodeIndex2\": 1}, {\"NodeIndex1\": 1, \"NodeIndex2\": 2}]})+RectTransform",
                    "/Nodes/", "/Nodes/Station+RectTransform({\"localPosition\": {\"x\": -3}})+UnityEngine.UI.Image", "/Nodes/Crossing+UnityEngine.UI.Image", "/Nodes/North+RectTransform({\"localPosition\": {\"y\": 3}})+UnityEngine.UI.Image",
                    ">Head/+RouteHead({\"LightObject\": \"Head/Light\"})", "/Head/Light/+UnityEngine.UI.Image", "/Head/Light/Glow+UnityEngine.Light",
                    "/Routes/", "/Routes/Road0+RouteEdgeObject({\"Lines\": [\"Routes/Road0\"]})+UnityEngine.UI.Image", "/Routes/Road1+RouteEdgeObject({\"Lines\": [\"Routes/Road1\"]})+UnityEngine.UI.Image",
                },
                new[]
                {
                    "Canvas", "/OldMapCardList({\"List\": \"OldMapCardList/Cards\", \"NavigationGroup\": \"OldMapCardList\", \"Cards\": [\"OldMapCardList/Cards/Officer1\", \"OldMapCardList/Cards/Officer2\", \"OldMapCardList/Cards/Officer3\", \"OldMapCardList/Cards/Swat\", \"OldMapCardList/Cards/Wagon\"]})+UIGroupNavigation",
                    "/OldDispatchWindow({\"WindowContent\": \"OldDispatchWindow/Content\", \"SendButton\": \"OldDispatchWindow/Content/Send\", \"Slots\": [\"OldDispatchWindow/Content/Slot1\", \"OldDispatchWindow/Content/Slot2\", \"OldDispatchWindow/Content/Slot3\", \"OldDispatchWindow/Content/Slot4\"]})",
                    "/CallList/+OldMapItemList+UIGroupNavigation", "/CallList/CallItem+OldMapCallListItem+Button", "/MessageList/+OldMapItemList",
                    "/OldMapCardList/Cards/",
                    "/OldMapCardList/Cards/Officer1+OldResourceCard+Button", "/OldMapCardList/Cards/Officer2+OldResourceCard+Button", "/OldMapCardList/Cards/Officer3+OldResourceCard+Button",
                    "/OldMapCardList/Cards/Swat+OldResourceCard({\"slotType\": \"Swat\"})+Button", "/OldMapCardList/Cards/Wagon+OldResourceCard({\"slotType\": \"PaddyWagon\"})+Button",
                    "/OldDispatchWindow/Content/", "/OldDispatchWindow/Content/Slot1+OldResourceSlot", "/OldDispatchWindow/Content/Slot2+OldResourceSlot",
                    "/OldDispatchWindow/Content/Slot3+OldResourceSlot({\"ResourceType\": \"Swat\"})", "/OldDispatchWindow/Content/Slot4+OldResourceSlot({\"ResourceType\": \"PaddyWagon\"})", "/OldDispatchWindow/Content/Send+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"OldDispatchWindow\", \"m_TargetAssemblyTypeName\": \"OldDispatchWindow\", \"m_MethodName\": \"Send\"}]}})",
                },
                WindowLayers,
            },
            new[] { new[] { "ShiftEnd" }, new[] { "DayEndScreen" }, new[] { "Canvas", "/OverlayCardList",
                "*ResourceCard({\"SniperCard\": null})+Button" }, WindowLayers },
            new[] { new[] { "BlackJack" }, new[] { "BlackJackGame({\"OpponentCards\": \"OpponentCards\", \"PlayerCards\": \"PlayerCards\", \"HitButton\": \"Buttons/HitButton\", \"StandButton\": \"Buttons/StandButton\"})", "/OpponentCards/+BlackJackCardList({\"ExitUp\": true})", "/PlayerCards/+BlackJackCardList", "/Buttons/", "/Buttons/HitButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"BlackJackGame\", \"m_MethodName\": \"Hit\"}]}})", "/Buttons/StandButton+Button({\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": \"\", \"m_TargetAssemblyTypeName\": \"BlackJackGame\", \"m_MethodName\": \"Stand\"}]}})", "*BlackJackCard" }, WindowLayers },
            new[] { new[] { "PoliceStation" }, new[] { "@Scenes/policestation/TacticsMap" }, WindowLayers },
            new[] { new[] { "Credits" }, new[] { "CreditsScreen" } },
            new[] { new[] { "Tactics0001" }, new[] { "@Scenes/tactics0001/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0002" }, new[] { "@Scenes/tactics0002/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0003" }, new[] { "@Scenes/tactics0003/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0004" }, new[] { "@Scenes/tactics0004/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0005" }, new[] { "@Scenes/tactics0005/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0006" }, new[] { "@Scenes/tactics0006/TacticsMap" }, WindowLayers },
            new[] { new[] { "Tactics0007" }, new[] { "@Scenes/tactics0007/TacticsMap" }, WindowLayers },
            new[] { new[] { "TieAssault" }, new[] { "@Scenes/tieassault/TacticsMap" }, WindowLayers },
            new[] { new[] { "SpinachBerserks" }, new[] { "@Scenes/spinachberserks/TacticsMap" }, WindowLayers },
            new[] { new[] { "WinterNights" }, new[] { "@Scenes/winternights/TacticsMap" }, WindowLayers },
            new[] { new[] { "Woodsmen" }, new[] { "@Scenes/woodsmen/TacticsMap" }, WindowLayers },
        };

        public static void Install()
        {
            System.Reflection.Assembly.Load("Game");
            Engine.Scenes.Clear();
            foreach (string[][] scene in Table)
            {
                string[][] roots = scene.Skip(1).ToArray();
                Engine.Scenes.Add(new SceneDefinition(scene[0][0], () => Build(roots)));
            }
        }

        private static void Build(string[][] roots)
        {
            List<GameObject> built = new List<GameObject>();
            List<GameObject> prefabs = new List<GameObject>();
            List<Action> settings = new List<Action>();
            foreach (string[] root in roots)
            {
                if (root[0].StartsWith("@"))
                {
                    built.Add(Copy(root[0].Substring(1)));
                    continue;
                }
                GameObject go = new GameObject(root[0].Split('+', '(')[0]);
                built.Add(go);
                foreach (string name in root)
                {
                    GameObject target = go;
                    bool named = false;
                    if ((name.StartsWith(">@") || name.StartsWith("/@")) && !named)
                    {
                        // A copy of a bundle's prefab as a child (inactive or active).
                        GameObject copy = Copy(name.Substring(2), name.StartsWith("/"));
                        copy.transform.SetParent(go.transform, false);
                        continue;
                    }
                    if (name.StartsWith("*"))
                    {
                        named = name.Split('+', '(')[0].EndsWith("/");
                        target = Placeholders.Prefab(name.Substring(1).Split('+', '(')[0].TrimEnd('/'), go.transform is RectTransform);
                        prefabs.Add(target);
                    }
                    else if (name.StartsWith(">") || name.StartsWith("/"))
                    {
                        string path = name.Substring(1).Split('+', '(')[0];
                        named = path.Contains("/");
                        path = path.TrimEnd('/');
                        target = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                        if (go.transform is RectTransform)
                        {
                            // A UI object's parts are UI objects.
                            target.AddComponent<RectTransform>();
                        }
                        target.SetActive(name.StartsWith("/"));
                        target.transform.SetParent(path.Contains("/") ? go.transform.Find(path.Substring(0, path.LastIndexOf('/'))) : go.transform, false);
                    }
                    foreach (string className in name.TrimStart('>', '/', '*').Split('+').Skip(named ? 1 : 0))
                    {
                        Add(target, className, go, settings);
                    }
                }
            }
            foreach (Action setting in settings)
            {
                setting();
            }
            Wire(built.Concat(prefabs).ToList());
            foreach (GameObject go in built.Concat(prefabs))
            {
                Placeholders.Fill(go);
                SceneAnimators.Wire(go);
            }
        }

        /// <summary>
        /// An empty reference of a game component to a game component type that the scene holds is set to that one (an
        /// array to all of them), as the scene's wiring would; what stays empty gets a placeholder.
        /// </summary>
        private static void Wire(List<GameObject> roots)
        {
            Component[] components = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToArray();
            foreach (Component component in components.Where(c => !Serialization.IsEngineType(c.GetType())))
            {
                foreach (FieldInfo f in Serialization.Fields(component.GetType()))
                {
                    Type element = f.FieldType.GetElementType();
                    if (f.FieldType.IsArray && typeof(Component).IsAssignableFrom(element) && !Serialization.IsEngineType(element) && f.GetValue(component) == null)
                    {
                        Component[] held = components.Where(c => element.IsInstanceOfType(c) && c.gameObject != component.gameObject).ToArray();
                        if (held.Length > 0)
                        {
                            Array array = Array.CreateInstance(element, held.Length);
                            Array.Copy(held, array, held.Length);
                            f.SetValue(component, array);
                        }
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(f.FieldType) || Serialization.IsEngineType(f.FieldType) || f.GetValue(component) as UnityEngine.Object != null)
                    {
                        continue;
                    }
                    if (Placeholders.IsKeptEmpty(component, f.Name))
                    {
                        continue;
                    }
                    // Of several, a template takes the prefab that its name names ("SniperCardTemplate" the prefab "SniperCard").
                    Component[] candidates = components.Where(c => f.FieldType.IsInstanceOfType(c) && c.gameObject != component.gameObject).ToArray();
                    // A scene loaded by Unity leaves an unassigned reference null, but this stub
                    // fills it. When no object name plus "Template" matches the field name, it
                    // takes the first component of that type, in the order the roots and then
                    // their children were gathered.
                    Component target = candidates.FirstOrDefault(c => f.Name == c.gameObject.name + "Template") ?? candidates.FirstOrDefault();
                    if (target != null)
                    {
                        f.SetValue(component, target);
                    }
                }
            }
        }

        /// <summary>A copy of the prefab "Bundle/Path/Asset(Field=value)" read from that bundle file, with the value set (inactive unless active).</summary>
        private static GameObject Copy(string entry, bool active = true)
        {
            string[] parts = entry.TrimEnd(')').Split('(');
            int slash = parts[0].LastIndexOf('/');
            GameObject prefab = (GameObject)AssetReader.ReadFromBundle(parts[0].Substring(0, slash), parts[0].Substring(slash + 1), typeof(GameObject));
            // An inactive copy wakes only when the scene activates it.
            prefab.SetActive(prefab.activeSelf && active);
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            // Unity's Instantiate names the copy after its source with "(Clone)" added; here the
            // name is set back to the prefab's own, as an object placed in a scene is named, so
            // that lookups by name see the prefab's name.
            go.name = prefab.name;
            if (parts.Length > 1)
            {
                string[] setting = parts[1].Split('=');
                foreach (Component component in go.GetComponents<Component>())
                {
                    FieldInfo field = component.GetType().GetField(setting[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        field.SetValue(component, Convert.ChangeType(setting[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
            return go;
        }

        private static void Add(GameObject go, string entry, GameObject root, List<Action> settings)
        {
            string[] parts = entry.TrimEnd(')').Split('(');
            try
            {
                Component component = go.AddComponent(AssetReader.FindType(parts[0]));
                if (parts.Length > 1 && parts[1].StartsWith("{"))
                {
                    // Set once the scene's objects are all there.
                    settings.Add(() => AssetReader.Populate(component, System.Text.Json.JsonDocument.Parse(parts[1]).RootElement, root.transform));
                }
                else if (parts.Length > 1)
                {
                    string[] setting = parts[1].Split('=');
                    FieldInfo field = component.GetType().GetField(setting[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    field.SetValue(component, Convert.ChangeType(setting[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (System.IO.InvalidDataException e)
            {
                // Unity keeps a missing script as an empty component slot on the object and logs
                // its own warning. Here the object goes on without that component, and the values
                // listed for it are not applied.
                Debug.LogWarning("The referenced script on " + go.name + " is missing: " + e.Message);
            }
        }
    }
}
