using System;
using System.Diagnostics.CodeAnalysis;
using CalnoVan;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Information about a changer element.
    /// </summary>
    public class ChangerElement
    {
        private ChangerElementType m_ElementType;
        /// <summary>
        /// Null means no number has been set, distinct from element number 0.
        /// </summary>
        private Int32? m_ElementNumber;

        /// <summary>
        /// Initializes a new instance of the ChangerElement class.
        /// </summary>
        public ChangerElement()
        {
            // Starts as None until a caller sets the type.
            m_ElementType = ChangerElementType.None;
        }

        /// <summary>
        /// Gets or sets the type of the element.
        /// </summary>
        /// <value>The type of the element.</value>
        public ChangerElementType ElementType
        {
            get
            {
                return m_ElementType;
            }
            set
            {
                m_ElementType = value;
            }
        }

        /// <summary>
        /// The changer element's number, or <c>null</c> if it is not set.
        /// </summary>
        /// <value>The element number.</value>
        public Int32? ElementNumber
        {
            get
            {
                return m_ElementNumber;
            }
            set
            {
                m_ElementNumber = value;
            }
        }
    };
};
