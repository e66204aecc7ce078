namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System;
    using Leadtools;
    using Leadtools.ImageProcessing;

    #endregion

    /// <summary>
    ///   Represents a lead tool image
    /// </summary>
    public sealed class LeadToolImage {
        #region FIELDS

        /// <summary>
        ///   The context related to the lead tool effect
        /// </summary>
        private readonly LeadToolEffect.LeadToolContext _context;

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="LeadToolImage" /> object
        /// </summary>
        /// <param name="context">the lead tool context under use</param>
        internal LeadToolImage(LeadToolEffect.LeadToolContext context) {
            // Every queueing call goes through the context, so an image cannot exist without one.
            // The constructor is internal, so images are only created inside this assembly.
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            _context = context;
        }

        #endregion

        #region METHODS

        /// <summary>
        ///   Clones the current image into a new image
        /// </summary>
        public LeadToolImage Clone() {
            // The copy shares the same context, so commands on either image go into one queue. The
            // copy is registered at this position in the queue and holds pixels only once the
            // queue runs.
            var img = new LeadToolImage(_context);
            _context.QueueClone(this, img);

            return img;
        }

        /// <summary>
        ///   Queues the specified command to be applied to the current image
        /// </summary>
        /// <param name="command">the command to apply</param>
        /// <returns>the current image</returns>
        public LeadToolImage QueueCommand(RasterCommand command) {
            if (command == null) {
                throw new ArgumentNullException("command");
            }

            // A fixed command is wrapped in a function that ignores the image, so all overloads
            // reach the context in one form. The same command instance is handed out each time.
            _context.QueueCommand(this, img => command);

            return this;
        }

        /// <summary>
        ///   Queues the specified command creation process to be applied to the current image. An image is passed to the creation function.
        /// </summary>
        /// <param name="func">the command creation function</param>
        /// <returns>the current image</returns>
        public LeadToolImage QueueCommand(Func<RasterImage, RasterCommand> func) {
            if (func == null) {
                throw new ArgumentNullException("func");
            }

            // The function gets the raster image only when the queue runs, so it can size its
            // command from the real pixels.
            _context.QueueCommand(this, func);

            return this;
        }

        /// <summary>
        ///   Queues the specified command creation process to be applied to the current image. An image is passed to the creation function.
        /// </summary>
        /// <param name="arg2">the secondary image</param>
        /// <param name="func">the command creation function</param>
        /// <returns>the current image</returns>
        public LeadToolImage QueueCommand(LeadToolImage arg2,
                                          Func<RasterImage, RasterImage, RasterCommand> func) {
            if (arg2 == null) {
                throw new ArgumentNullException("arg2");
            }

            if (func == null) {
                throw new ArgumentNullException("func");
            }

            // At run time the function gets this image first and the raster of arg2 second. Both
            // images must belong to the queue that is run.
            _context.QueueCommand(this, arg2, func);

            return this;
        }

        #endregion
    }
}
