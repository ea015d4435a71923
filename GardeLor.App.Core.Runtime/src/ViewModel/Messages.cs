using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Model;

#if __MOBILE__
using MvvmCross.Commands;
#endif
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Services.Queue;
using FluentResults;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public static class Messages
    {

        internal static AlertConfig SmapLoadFailed => new AlertConfig { Message = AppResources.Dialog_SmapLoadFailed_Text };

        internal static AlertConfig SmapPageLoadFailed => new AlertConfig { Message = AppResources.Dialog_SmapPageLoadFailed_Text };

        internal static AlertConfig CantOpenMap => new AlertConfig { Title = AppResources.Brick_Gps_Alert_OpenMap_Title, Message = AppResources.Brick_Gps_Alert_OpenMap_Message, OkText = AppResources.Brick_Gps_Alert_OpenMap_OkText };

        public static AlertConfig ImageLoadFailed => new AlertConfig
        {
            Title = AppResources.Brick_Photo_Alert_LoadFailed_Title,
            Message = AppResources.Brick_Photo_Alert_LoadFailed_Text
        };

        internal static ConfirmConfig AudioRecorderLeaving => new ConfirmConfig { Title = AppResources.Dialog_AudioRecorderLeaving_Title, Message = AppResources.Dialog_AudioRecorderLeaving_Text, OkText = AppResources.Dialog_AudioRecorderLeaving_Button_Ok, CancelText = AppResources.Dialog_AudioRecorderLeaving_Button_Cancel };
        internal static ConfirmConfig DeleteAudioRecording => new DestructiveConfirmConfig { Title = AppResources.Dialog_DeleteAudioRecording_Title, Message = AppResources.Dialog_DeleteAudioRecording_Text, OkText = AppResources.Dialog_DeleteAudioRecording_Button_Ok, CancelText = AppResources.Dialog_DeleteAudioRecording_Button_Cancel };

        public static ConfirmConfig ConfirmDraftDelete => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmDraftDelete_Title,
            Message = AppResources.Dialog_ConfirmDraftDelete_Text,
            OkText = AppResources.Dialog_ConfirmDraftDelete_Button_Delete,
            CancelText = AppResources.Dialog_ConfirmDraftDelete_Button_Cancel
        };

        public static ConfirmConfig ConfirmInputBrickReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmInputBrickReset_Title,
            Message = AppResources.Dialog_ConfirmInputBrickReset_Text,
            OkText = AppResources.Dialog_ConfirmInputBrickReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmInputBrickReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmDataBindingReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmDatabindingReset_Title,
            Message = AppResources.Dialog_ConfirmDatabindingReset_Text,
            OkText = AppResources.Dialog_ConfirmDatabindingReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmDatabindingReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmDateTimeBrickReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmDateTimeBrickReset_Title,
            Message = AppResources.Dialog_ConfirmDateTimeBrickReset_Text,
            OkText = AppResources.Dialog_ConfirmDateTimeBrickReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmDateTimeBrickReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmDefaultValueReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmDefaultValueReset_Title,
            Message = AppResources.Dialog_ConfirmDefaultValueReset_Text,
            OkText = AppResources.Dialog_ConfirmDefaultValueReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmDefaultValueReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmSketchBrickReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmSketchBrickReset_Title,
            Message = AppResources.Dialog_ConfirmSketchBrickReset_Text,
            OkText = AppResources.Dialog_ConfirmSketchBrickReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmSketchBrickReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmSketchDiscardChanges => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmSketchDiscardChanges_Title,
            Message = AppResources.Dialog_ConfirmSketchDiscardChanges_Text,
            OkText = AppResources.Dialog_ConfirmSketchDiscardChanges_Button_DiscardChanges,
            CancelText = AppResources.Dialog_ConfirmSketchDiscardChanges_Button_Cancel
        };

        public static ConfirmConfig ConfirmPhotoAnnotateDiscardChanges => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmPhotoAnnotateDiscardChanges_Title,
            Message = AppResources.Dialog_ConfirmPhotoAnnotateDiscardChanges_Text,
            OkText = AppResources.Dialog_ConfirmPhotoAnnotateDiscardChanges_Button_DiscardChanges,
            CancelText = AppResources.Dialog_ConfirmPhotoAnnotateDiscardChanges_Button_Cancel
        };
        
        public static ConfirmConfig SignatureDiscardChanges => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmSignatureDiscardChanges_Title,
            Message = AppResources.Dialog_ConfirmSignatureDiscardChanges_Text,
            OkText = AppResources.Dialog_ConfirmSignatureDiscardChanges_Button_DiscardChanges,
            CancelText = AppResources.Dialog_ConfirmSignatureDiscardChanges_Button_Cancel
        };

        public static ConfirmConfig ConfirmSignatureBrickReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmSignatureBrickReset_Title,
            Message = AppResources.Dialog_ConfirmSignatureBrickReset_Text,
            OkText = AppResources.Dialog_ConfirmSignatureBrickReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmSignatureBrickReset_Button_Cancel
        };

        internal static ConfirmConfig DeletePhoto => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_Brick_Photo_Delete_Button_Titel,
            Message = AppResources.Dialog_Brick_Photo_Delete_Button_Text,
            OkText = AppResources.Dialog_Brick_Photo_Delete_Button_Ok,
            CancelText = AppResources.Dialog_Brick_Photo_Delete_Button_Cancel
        };


        public static ConfirmConfig ConfirmPhotoBrickAnnotationsReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmPhotoBrickAnnotaionsReset_Title,
            Message = AppResources.Dialog_ConfirmPhotoBrickAnnotaionsReset_Text,
            OkText = AppResources.Dialog_ConfirmPhotoBrickAnnotaionsReset_Button_Delete,
            CancelText = AppResources.Dialog_ConfirmPhotoBrickAnnotaionsReset_Button_Cancel
        };

        public static ConfirmConfig ConfirmSelectBrickReset => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_ConfirmSelectBrickReset_Title,
            Message = AppResources.Dialog_ConfirmSelectBrickReset_Text,
            OkText = AppResources.Dialog_ConfirmSelectBrickReset_Button_Reset,
            CancelText = AppResources.Dialog_ConfirmSelectBrickReset_Button_Cancel
        };

        internal static ConfirmConfig DeleteSketch => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_Brick_Sketch_Delete_Button_Titel,
            Message = AppResources.Dialog_Brick_Sketch_Delete_Button_Text,
            OkText = AppResources.Dialog_Brick_Sketch_Delete_Button_Ok,
            CancelText = AppResources.Dialog_Brick_Sketch_Delete_Button_Cancel
        };

        internal static ConfirmConfig DeleteSignature => new DestructiveConfirmConfig
        {
            Title = AppResources.Dialog_Brick_Signature_Delete_Button_Titel,
            Message = AppResources.Dialog_Brick_Signature_Delete_Button_Text,
            OkText = AppResources.Dialog_Brick_Signature_Delete_Button_Ok,
            CancelText = AppResources.Dialog_Brick_Signature_Delete_Button_Cancel
        };
    }
}
