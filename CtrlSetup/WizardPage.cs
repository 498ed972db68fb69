/*
 * Base class for wizard pages: it holds the owning form and the page's PageIdx, and offers
 * lifecycle hooks that derived pages override.
 */
using System;
using System.Windows.Forms;

namespace CtrlSetup
{
    class WizardPage : IDisposable
    {
        protected FormCtrlSetup parentForm;
        private PageIdx pageIndex;
        private bool disposed = false;


        public PageIdx PageIndex { get => pageIndex; }

        public WizardPage(FormCtrlSetup parent, PageIdx index)
        {
            parentForm = parent;
            pageIndex = index;
        }

        /// <summary>
        /// The finalizer and Dispose only set the disposed flag; no resources are released here.
        /// </summary>
        ~WizardPage()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public virtual void OnShow(bool back)
        {
        }

        public virtual void OnClose()
        {
        }

        /// <summary>
        /// Both navigation hooks return false unless a derived page overrides them.
        /// </summary>
        public virtual bool OnNext()
        {
            return false;
        }

        public virtual bool OnBack()
        {
            return false;
        }


        public virtual void OnCancel()
        {

        }
    }


}
