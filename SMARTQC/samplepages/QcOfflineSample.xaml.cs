/*
 * Loads offline QC items from the business layer into a grid when the page loads and warns the
 * user when the call returns no list.
 */
using MelneRo;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Model;

namespace SMARTQC
{
    /// <summary>
    /// QcOfflineSample.xaml 的交互逻辑
    /// </summary>
    public partial class QcOfflineSample : Page
    {
        private RALMETECBll.QcOfflineBll bll= new RALMETECBll.QcOfflineBll();
        public QcOfflineSample()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional yields null when GetQCOffLines returns null; an empty list
            // still binds and raises no message.
            List<QcOffline> qcOfflines = bll.GetQCOffLines()?.ToList();
            this.dgQCOffline.ItemsSource = qcOfflines;
            if (qcOfflines == null)
            {
                MessageBox.Show("线外没有质控品！");
            }
        }
    }
}
