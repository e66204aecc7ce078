/*
 * Base for raster effects that describe their work as a queue of image-processing steps and run
 * that queue at render time. OnPrepareForRender creates a fresh LeadToolContext and lets the
 * subclass fill it through OnApplyEffect. OnRenderAsync converts the input bitmap to a raster
 * through an in-memory PNG, runs the queued steps in order, converts the result back the same way
 * and hands it to the render context. The context maps image placeholders to rasters, reports
 * overall progress, and stops or cancels steps once the render context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Effects;
using Telranix.MediaExpert.Editor.Helpers;
using Leadtools;
using Leadtools.Codecs;
using Leadtools.ImageProcessing;
using Leadtools.Windows.Media;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public abstract class LeadToolEffect : RasterEffect
    {
        /// <summary>
        /// Holds one prepared run: the queued steps, the raster each LeadToolImage placeholder
        /// stands for, and progress state. Execute drains the queue, so one context serves one
        /// render.
        /// </summary>
        internal sealed class LeadToolContext
        {
            /// <summary>
            /// Filled during Execute: the main Image receives the converted input, and clone steps
            /// add further entries. Each raster held here is disposed when Execute ends.
            /// </summary>
            private readonly Dictionary<LeadToolImage, RasterImage> _args = new Dictionary<LeadToolImage, RasterImage>();
            private readonly Queue<Expression> _expressions = new Queue<Expression>();
            [SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources", Justification = "Pass-thru")]
            internal LeadToolContext(LeadToolEffect effect)
            {
                Contract.Requires(effect != null);
                Contract.Ensures(Effect == effect);
                Contract.Ensures(Image != null);
                Effect = effect;
                Image = new LeadToolImage(this);
            }

            /// <summary>
            /// Overall progress, on a 0–100 scale, reached by the steps that have already finished.
            /// </summary>
            internal double CumulatedPercent;
            // ReSharper disable once InconsistentNaming
            internal double PercentRatio;
            /// <summary>
            /// Maps a step's own percent onto the overall range and truncates the result. With 4
            /// steps the ratio is 0.25, so 40% through the second step gives 0.25 × 40 + 25 = 35.
            /// </summary>
            private double ComputeProgress(double percent)
            {
                Contract.Requires(0 <= percent && percent <= 100);
                Contract.Ensures(0 <= Contract.Result<double>() && Contract.Result<double>() <= 100);
                return (int)((PercentRatio * percent) + CumulatedPercent);
            }

            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Pass-thru")]
            private static RasterImage ConvertToRaster(BitmapSource source)
            {
                Contract.Requires(source != null);
                Contract.Ensures(Contract.Result<RasterImage>() != null);
                // The stream is rewound after the PNG is written; otherwise the codec would start
                // reading at its end.
                MemoryStream inputStream = new MemoryStream();
                BitmapSourceHelper.SerializePng(source, inputStream);
                inputStream.Position = 0;
                using (RasterCodecs codecs = new RasterCodecs())
                {
                    return codecs.Load(inputStream);
                }
            }

            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Pass-thru")]
            private static BitmapSource CreateBitmapSourceFromRasterImage(RasterImage image)
            {
                Contract.Requires(image != null);
                Contract.Ensures(Contract.Result<BitmapSource>() != null);
                // Saved as a 32-bit PNG and decoded with BitmapCacheOption.None, which reads pixel
                // data from the stream on demand, so the stream is left open for the returned
                // frame.
                MemoryStream outputStream = new MemoryStream();
                using (RasterCodecs codecs = new RasterCodecs())
                {
                    codecs.Save(image, outputStream, RasterImageFormat.Png, 32);
                }
                outputStream.Position = 0;
                BitmapDecoder bitmapDecoder = BitmapDecoder.Create(outputStream, BitmapCreateOptions.None, BitmapCacheOption.None);
                return bitmapDecoder.Frames[0];
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Return null in case of exception.")]
            internal BitmapSource Execute(BitmapSource bitmapSource)
            {
                if (bitmapSource == null)
                    throw new ArgumentNullException("bitmapSource");
                try
                {
                    // A disposed render context means the result is no longer wanted, so null is
                    // returned before any conversion.
                    if (RenderContext.IsDisposed)
                        return null;
                    using (RasterImage raster = ConvertToRaster(bitmapSource))
                    {
                        _args[Image] = raster;
                        // Taken from the full queue length before the loop. With an empty queue
                        // the loop never runs and the converted input comes back unchanged.
                        PercentRatio = 1.0/_expressions.Count;
                        // Disposal is checked between steps as well as inside each step's progress
                        // handler; a stop leaves the remaining steps unrun.
                        while (_expressions.Count > 0 && !RenderContext.IsDisposed)
                        {
                            _expressions.Dequeue().Invoke(this);
                            CumulatedPercent = ComputeProgress(100);
                        }

                        // The raster is converted back before the finally block disposes it.
                        return RenderContext.IsDisposed ? null : CreateBitmapSourceFromRasterImage(raster);
                    }
                }
                finally
                {
                    // Dispose images.
                    foreach (KeyValuePair<LeadToolImage, RasterImage> pair in _args)
                        pair.Value.Dispose();
                }
            }

            /// <summary>
            /// Queues a step that copies source's raster into a new entry for result. When the step
            /// runs, source must already have a raster, either from the main Image or from an
            /// earlier clone.
            /// </summary>
            internal void QueueClone(LeadToolImage source, LeadToolImage result)
            {
                if (source == null)
                    throw new ArgumentNullException("source");
                if (result == null)
                    throw new ArgumentNullException("result");
                
                CloneExpression cloneExpression = new CloneExpression
                {
                    Arg0 = source,
                    Arg1 = result
                };
                _expressions.Enqueue(cloneExpression);
            }

            /// <summary>
            /// The command is built from the raster when the step runs, not now, so the builder can
            /// inspect the actual image, as AdjustTint does with the image size.
            /// </summary>
            internal void QueueCommand(LeadToolImage image, Func<RasterImage, RasterCommand> func)
            {
                if (image == null)
                    throw new ArgumentNullException("image");
                if (func == null)
                    throw new ArgumentNullException("func");

                CommandExpression commandExpression = new CommandExpression
                    {
                        Arg0 = image, 
                        Func1 = func
                    };
                _expressions.Enqueue(commandExpression);
            }

            /// <summary>
            /// Both rasters are passed to the builder, but the built command runs only on arg0's
            /// raster.
            /// </summary>
            internal void QueueCommand(LeadToolImage arg0, LeadToolImage arg1, Func<RasterImage, RasterImage, RasterCommand> func)
            {
                if (arg0 == null)
                    throw new ArgumentNullException("arg0");
                if (arg1 == null)
                    throw new ArgumentNullException("arg1");
                if (func == null)
                    throw new ArgumentNullException("func");

                CommandExpression commandExpression = new CommandExpression
                {
                    Arg0 = arg0,
                    Arg1 = arg1,
                    Func2 = func
                };
                _expressions.Enqueue(commandExpression);
            }

            internal LeadToolEffect Effect { get; private set; }
            public LeadToolImage Image { get; private set; }

            internal RenderContext RenderContext { get; set; }

            abstract class Expression
            {
                internal abstract void Invoke(LeadToolContext context);
            }

            sealed class CloneExpression : Expression
            {
                internal LeadToolImage Arg0;
                internal LeadToolImage Arg1;

                internal override void Invoke(LeadToolContext context)
                {
                    RasterImage inputImage = context._args[Arg0];
                    context._args[Arg1] = inputImage.Clone();
                }
            }
            /// <summary>
            /// The QueueCommand overloads set exactly one of Func1 or Func2. Func1 is checked
            /// first, and Arg1 is looked up only for Func2.
            /// </summary>
            sealed class CommandExpression : Expression
            {
                internal LeadToolImage Arg0;
                internal LeadToolImage Arg1;

                internal Func<RasterImage, RasterCommand> Func1;
                internal Func<RasterImage, RasterImage, RasterCommand> Func2;

                internal override void Invoke(LeadToolContext context)
                {
                    RasterCommand command;
                    RasterImage inputImage = context._args[Arg0];
                    if (Func1 != null)
                    {
                        command = Func1(inputImage);
                    }
                    else
                    {
                        RasterImage inputImage2 = context._args[Arg1];
                        command = Func2(inputImage, inputImage2);
                    }
                    // Once the render context is disposed the handler cancels the command; until
                    // then it publishes the step's percent, mapped by ComputeProgress, as the
                    // render decorator.
                    command.Progress += (o, e) =>
                    {
                        if (context.RenderContext.IsDisposed)
                        {
                            e.Cancel = true;
                            return;
                        }
                        RenderingInfo.SetDecorator(context.RenderContext, context.Effect, context.ComputeProgress(e.Percent));
                    };
                    // The command changes Arg0's raster in place, which is how later steps and the
                    // final conversion see its output.
                    command.Run(inputImage);
                }
            }
        }

        private LeadToolContext _leadToolContext;

        protected abstract void OnApplyEffect(LeadToolImage image);
        /// <summary>
        /// Replaces any earlier context, so steps queued by a previous preparation are dropped and
        /// OnApplyEffect reads the current property values.
        /// </summary>
        protected override void OnPrepareForRender()
        {
            _leadToolContext = new LeadToolContext(this);
            OnApplyEffect(_leadToolContext.Image);
        }

        /// <summary>
        /// Hook that lets subclasses change the bitmap before it is converted; by default it
        /// returns its argument unchanged.
        /// </summary>
        protected virtual BitmapSource OnPrepareInput(BitmapSource bitmapSource)
        {
            Contract.Requires(bitmapSource != null);
            Contract.Ensures(Contract.Result<BitmapSource>() != null);
            return bitmapSource;
        }

        /// <summary>
        /// Hook that lets subclasses change the converted result; by default it returns its
        /// argument unchanged.
        /// </summary>
        protected virtual BitmapSource OnPrepareResult(BitmapSource result)
        {
            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "{Cancel}")]
        protected override void OnRenderAsync(RenderContext context)
        {
            // The field is read once, so OnUnPrepareForRender clearing it later does not affect a
            // run in progress. Without a prepared context nothing is rendered.
            LeadToolContext localContext = _leadToolContext;
            if (localContext == null)
                return;
            localContext.RenderContext = context;
            BitmapSource input = OnPrepareInput(context.Input);
            BitmapSource result = localContext.Execute(input);
            // Returns without rendering if the context was disposed during execution.
            if (context.IsDisposed)
                return;

            // A null result skips OnPrepareResult but is still wrapped and passed to RenderEffect.
            if (result != null)
                result = OnPrepareResult(result);
            context.RenderEffect(new BitmapCached(result));
        }

        protected override void OnUnPrepareForRender()
        {
            base.OnUnPrepareForRender();
            _leadToolContext = null;
        }

        protected override bool IsLongProcessing
        {
            get
            {
                // True while RenderedResult is null, so only until a result exists.
                return RenderedResult == null;
            }
        }
    }
}
