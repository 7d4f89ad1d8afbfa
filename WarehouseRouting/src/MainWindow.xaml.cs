/*
 * Runs a user-selected set of evolutionary algorithms on a chosen warehouse routing problem, shows
 * each result as text and exports every result to an Excel workbook. On load the window fills the
 * problem list and the algorithm list. Choosing a problem sets the problem field. Run checks the
 * inputs, builds the solution factory and queues one test per selected algorithm on the
 * dispatcher, and each queued test adds its result to testData and then prints it. Export and
 * Clear read or empty that same list.
 */
using DraneTor;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.MZOProg;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Excel = Microsoft.Office.Interop.Excel;

namespace WarehouseRouting
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built again on every Run from the problem chosen at that moment.
        /// </summary>
        MBoolVectorSolutionFactory<WarehouseRoutingProblem, VecSolution<BoolVector, bool>> factory;
        WarehouseRoutingProblem problem;
        /// <summary>
        /// One instance of each algorithm, created once on load and reused by every Run.
        /// </summary>
        EAlg<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>[] algs;
        /// <summary>
        /// The algorithms selected for the latest Run, in the order of the list box's
        /// SelectedItems.
        /// </summary>
        EAlg<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>[] cAlgs;
        /// <summary>
        /// One entry per finished test, in the order the queued work finishes, and one worksheet
        /// per entry on export.
        /// </summary>
        List<AlgTestData<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>> testData;
        Random rand;

        public MainWindow()
        {
            // This call creates the named controls, so it must come before the handlers below are
            // attached to them.
            InitializeComponent();

            rbMaxIters.Checked += new RoutedEventHandler(rbMaxIters_Checked);
            rbMaxIters.Unchecked += new RoutedEventHandler(rbMaxIters_Unchecked);
            chkProg.Checked += new RoutedEventHandler(chkProg_Checked);
            chkProg.Unchecked += new RoutedEventHandler(chkProg_Unchecked);
            btnRun.Click += new RoutedEventHandler(btnRun_Click);
            btnClear.Click += new RoutedEventHandler(btnClear_Click);

            rand = new Random((int)DateTime.Now.Ticks);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var item in TestProblems.Problems)
                cmbProblems.Items.Add(item);
            cmbProblems.SelectionChanged += new SelectionChangedEventHandler(CmbProblems_SelectionChanged);
            // The handler is attached first so that this selection fires it and sets problem
            // before any Run.
            cmbProblems.SelectedIndex = 0;

            #region init Algs
            algs = new EAlg<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>[]{
                new MZO_GA<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_PSOAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_DEAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_BBOAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_EBOAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_WWOAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>(),
                new MZO_NWWOAlg<WarehouseRoutingProblem,VecSolution<BoolVector,bool>>()
            };
            for (int i = 0; i < algs.Length; i++)
            {
                lbAlgs.Items.Add(algs[i]);
            }
            lbAlgs.SelectedItem = lbAlgs.Items[lbAlgs.Items.Count - 1];
            // Every algorithm starts out selected.
            lbAlgs.SelectAll();
            lbAlgs.Focus();
            #endregion
        }

        private void CmbProblems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            problem = cmbProblems.SelectedItem as WarehouseRoutingProblem;
        }

        void btnClear_Click(object sender, RoutedEventArgs e)
        {
            tbResult.Clear();
            // Clearing also empties the results, not just the text; the chosen problem stays, and a
            // test still queued adds to the emptied list.
            testData?.Clear();
        }

        private void btnAlgSel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only one budget box can be edited at a time: iterations when this button is checked,
        /// evaluations otherwise.
        /// </summary>
        private void rbMaxIters_Checked(object sender, RoutedEventArgs e)
        {
            tbMaxIters.IsEnabled = true;
            tbMaxNfes.IsEnabled = false;
        }

        private void rbMaxIters_Unchecked(object sender, RoutedEventArgs e)
        {
            tbMaxIters.IsEnabled = false;
            tbMaxNfes.IsEnabled = true;
        }

        private void chkProg_Checked(object sender, RoutedEventArgs e)
        {
            tbIntvs.IsEnabled = true;
        }

        private void chkProg_Unchecked(object sender, RoutedEventArgs e)
        {
            tbIntvs.IsEnabled = false;
        }

        void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // -1 means no algorithm is selected.
            if (lbAlgs.SelectedIndex == -1)
            {
                MessageBox.Show("请选择至少一个算法");
                return;
            }
            // Empty or non-numeric text in a box that is read stops the run with a message.
            // Zero means no progress recording when the box is unchecked.
            int runs, upper, interval = 0;
            // The limit is read from whichever budget box the radio button enables, and the
            // interval is parsed only when progress recording is checked.
            if (!int.TryParse(tbRuns.Text, out runs) || !int.TryParse(rbMaxIters.IsChecked == true ? tbMaxIters.Text : tbMaxNfes.Text, out upper)
                || chkProg.IsChecked == true && !int.TryParse(tbIntvs.Text, out interval))
            {
                MessageBox.Show("请输入整数");
                return;
            }
            // Integer division decides this. For example, 10000 / 10 = 1000 asks for confirmation,
            // while 6709 / 10 = 670 goes ahead.
            if(interval>0&&(upper/interval>670))		//防止列数溢出
            {
                if (MessageBox.Show("详细数据列数超过670,是否继续?", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;
            }

            // The factory is rebuilt on every run from the current problem.
            factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, VecSolution<BoolVector, bool>>(problem, 0);
            cAlgs = new EAlg<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>[lbAlgs.SelectedItems.Count];
            testData = new List<AlgTestData<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>>(cAlgs.Length);
            for (int i = 0; i < cAlgs.Length; i++)
                cAlgs[i] = lbAlgs.SelectedItems[i] as EAlg<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>;

            for (int i = 0; i < cAlgs.Length; i++)
            {
                // The loop variable i is shared by every lambda, so each thread must capture its
                // own copy of the algorithm.
                var alg = cAlgs[i];

                // The thread only queues the work, and the test itself runs on the UI thread
                // through the dispatcher. When it runs, it reads the testData, problem and factory
                // fields as they stand at that point.
                var t = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The last argument is true when the budget is counted in evaluations
                        // rather than iterations. The radio button is read when the work runs, not
                        // when Run was clicked.
                        testData.Add(AlgTestData<WarehouseRoutingProblem, VecSolution<BoolVector, bool>, BoolVector, bool>.Get(alg, problem, factory, runs, upper, interval, rbMaxNfes.IsChecked == true));
                        // Shown by the queued work itself, right after its own result is added.
                        ar_Completed(this, EventArgs.Empty);
                    }));
                });
                t.Start();
            }

        }

        void ar_Completed(object sender, EventArgs e)
        {
            // The last entry is the one just added, because this is called straight after Add on
            // the same thread.
            tbResult.AppendText(testData[testData.Count - 1].ToString());
        }

        private void RbMaxNfes_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Nothing has been run since the start or the last Clear.
            if (testData == null || testData.Count == 0)
                return;
            SaveFileDialog dialog = new SaveFileDialog() { Filter = "Excel (*.xlsx)|*.xlsx" };
            // ShowDialog returns null or false when the user cancels, and the export stops there.
            if (dialog.ShowDialog() != true)
                return;

            Excel.Application excelApp = null;
            Excel.Workbook workBook = null;
            try
            {
                excelApp = new Excel.Application();
                excelApp.Visible = false;
                // One worksheet per tested algorithm.
                excelApp.SheetsInNewWorkbook = testData.Count;
                workBook = excelApp.Workbooks.Add(Type.Missing);
                for (int i = 0; i < testData.Count; i++)
                    testData[i].WriteExcel((Excel.Worksheet)workBook.Sheets[i + 1]);
                workBook.SaveAs(dialog.FileName);
                workBook.Close();
                excelApp.Quit();
            }
            finally
            {
                // Both COM references are released whether the save succeeded or threw.
                EvoAlgUtility.ReleaseCOM(workBook);
                EvoAlgUtility.ReleaseCOM(excelApp);
            }
        }
    }
}
