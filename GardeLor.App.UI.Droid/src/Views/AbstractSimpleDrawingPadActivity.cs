/*
 * Base activity for a drawing pad that keeps an unfinished sketch across pause and resume by
 * writing the drawing view's colored point lists to a JSON file in the cache directory.
 * OnViewModelSet finds the drawing view and the optional save, cancel and delete buttons. OnResume
 * attaches click handlers, initializes the view, then restores and deletes the file. OnPause
 * detaches the handlers and writes the points again unless a save or discard has cleared
 * shouldSaveState. Subclasses supply the button ids, the confirm dialog configs and the actual
 * save in SaveResultAsync.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross.ViewModels;

using Newtonsoft.Json;

using GardeLor.App.UI.Droid.Controls;
using Path = System.IO.Path;

namespace GardeLor.App.UI.Droid.Views
{
    internal abstract class AbstractSimpleDrawingPadActivity<T> : MvvmCross.Platforms.Android.Views.MvxActivity<T> where T : class, IMvxViewModel
    {
        /// <summary>
        /// Held as a weak reference; read it through DrawingView, which yields null when no view
        /// was found or the target is gone.
        /// </summary>
        private WeakReference<DrawingView> drawingViewReference;

        private View button_save;
        /// <summary>
        /// Set back to true on every resume. CleanupAndPreventSaveState clears it so the next
        /// OnPause writes no state file for a sketch that was saved or discarded.
        /// </summary>
        private bool shouldSaveState = true;

        private View button_cancel;

        private View button_delete;

        /// <summary>
        /// A null id means the layout has no such button; its field stays null and no handler is
        /// attached to it.
        /// </summary>
        protected abstract int? SaveButtonId { get; }
        protected abstract int? CancelButtonId { get; }

        protected abstract int? DeleteButtonId { get; }
        protected abstract ConfirmConfig ResetConfirmConfig { get; }

        protected abstract Task SaveResultAsync();

        protected abstract ConfirmConfig DiscardConfirmConfig { get; }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (FindViewById<DrawingView>(Resource.Id.drawingView) is DrawingView drawingView)
            {
                drawingViewReference = new WeakReference<DrawingView>(drawingView);
            }

            button_save = SaveButtonId.HasValue ? FindViewById(SaveButtonId.Value) : null;
            button_cancel = CancelButtonId.HasValue ? FindViewById(CancelButtonId.Value) : null;
            button_delete = DeleteButtonId.HasValue ? FindViewById(DeleteButtonId.Value) : null;
        }

        protected override void OnResume()
        {
            base.OnResume();
            SubscribeIfNotNull(button_save, OnSave);
            SubscribeIfNotNull(button_cancel, OnCancel);
            SubscribeIfNotNull(button_delete, OnDelete);

            // The view is initialized first and then receives any saved points. shouldSaveState is
            // re-armed in between, so a pause after this resume saves again.
            DrawingView?.Initialize();
            shouldSaveState = true;
            LoadSavedPoints();
        }

        protected override void OnPause()
        {
            base.OnPause();
            UnSubscribeIfNotNull(button_save, OnSave);
            UnSubscribeIfNotNull(button_cancel, OnCancel);
            UnSubscribeIfNotNull(button_delete, OnDelete);

            // Skipped after save or discard, so the state file deleted by the cleanup is not
            // written back.
            if (shouldSaveState)
            {
                SavePoints();
            }
        }

        private static void SubscribeIfNotNull(View button, EventHandler clickEvent)
        {
            if (button != null)
            {
                button.Click += clickEvent;
            }
        }

        private static void UnSubscribeIfNotNull(View button, EventHandler clickEvent)
        {
            if (button != null)
            {
                button.Click -= clickEvent;
            }
        }

        private async void OnSave(object sender, EventArgs e)
        {
            // A blank drawing is not saved, but the activity finishes in both cases.
            if (DrawingView != null && !DrawingView.IsBlank)
            {
                await SaveSketchAsync().ConfigureAwait(false);
            }

            Finish();
        }

        private async void OnDelete(object sender, EventArgs args)
        {
            if (DrawingView == null)
            {
                return;
            }

            // ConfigureAwait(true) resumes on the original context before the drawing view is
            // touched.
            var confirmationResult = await UserDialogs.Instance
                                                      .ConfirmAsync(ResetConfirmConfig)
                                                      .ConfigureAwait(true);
            if (confirmationResult)
            {
                await DrawingView.StartNewAsync().ConfigureAwait(false);
            }
        }

        private async Task SaveSketchAsync()
        {
            await SaveResultAsync().ConfigureAwait(false);
            // Runs only after SaveResultAsync completes, so if the save throws, the flag stays set
            // and the state file is kept.
            CleanupAndPreventSaveState();
        }

        protected DrawingView DrawingView
            => drawingViewReference?.TryGetTarget(out var value) == true
               ? value
               : null;

        public override void OnBackPressed()
        {
            // Back goes through the same path as the cancel button, so it may ask for confirmation
            // before leaving.
            OnCancel(this, null);
        }

        private async void OnCancel(object sender, EventArgs e)
        {
            // An existing view with no new drawing closes without asking. A missing view, or one
            // with new strokes, shows the discard dialog first.
            if (DrawingView is { HasNewDrawing: false })
            {
                CleanupAndPreventSaveState();
                base.OnBackPressed();
                return;
            }

            bool confirmationResult = await UserDialogs.Instance
                                                       .ConfirmAsync(DiscardConfirmConfig)
                                                       .ConfigureAwait(true);
            if (confirmationResult)
            {
                CleanupAndPreventSaveState();
                base.OnBackPressed();
            }
        }

        private void CleanupAndPreventSaveState()
        {
            shouldSaveState = false;
            DeleteFileIfExists(GetInstanceStateFileName());
        }

        private void LoadSavedPoints()
        {
            Log.Warn("AbstractDrawingPadActivity", "Load saved points");

            string fileName = GetInstanceStateFileName();
            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                using (var streamReader = new StreamReader(fileName))
                {
                    string fileContent = streamReader.ReadToEnd();
                    // Each entry pairs a color with an array of points, the shape SavePoints
                    // writes from DrawingView.Points.
                    var loadedPoints = JsonConvert.DeserializeObject<List<Tuple<Android.Graphics.Color, System.Drawing.PointF[]>>>(fileContent);
                    if (loadedPoints == null)
                    {
                        return;
                    }

                    Log.Warn("AbstractDrawingPadActivity", $"Loaded {loadedPoints.Count} points from file");

                    DrawingView?.LoadPoints(loadedPoints);
                    Log.Warn("AbstractDrawingPadActivity", $"Loaded {loadedPoints.Count} points into view");
                }
            }
            catch (JsonException)
            {
                // not possible to load content, falling back to empty screen
            }
            finally
            {
                // The file is removed after every load attempt, good or bad, so bad content is
                // read at most once; the next OnPause writes a fresh file.
                DeleteFileIfExists(fileName);
            }
        }

        private static void DeleteFileIfExists(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        private void SavePoints()
        {
            var points = DrawingView?.Points;
            if (points == null)
            {
                return;
            }

            Log.Warn("AbstractDrawingPadActivity", $"Saving {points.Count} points to file");

            string serializedPoints = JsonConvert.SerializeObject(points);
            // append: false replaces any earlier content of the file.
            using (var streamWriter = new StreamWriter(GetInstanceStateFileName(), append: false))
            {
                streamWriter.Write(serializedPoints);
            }
        }

        /// <summary>
        /// One fixed name in the cache directory, shared by every subclass of this activity.
        /// </summary>
        private string GetInstanceStateFileName() => Path.Combine(CacheDir.AbsolutePath, "drawingInstanceStateColored.json");
    }
}
