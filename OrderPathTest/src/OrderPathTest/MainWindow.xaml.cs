/*
 * Drives a WPF test bench that runs selected optimization algorithms on a chosen order-selection
 * problem and reports the results. The constructor builds the fixed list of problem instances and
 * wires the handlers. Loading fills the problem combo box and the algorithm list. Run reads the
 * run count, the iteration or evaluation limit and the sampling interval from the text boxes. It
 * then queues one test per selected algorithm and appends each result's text to the result box as
 * it finishes. The stored results can be exported as plain text, or to an Excel workbook with one
 * sheet per algorithm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using DraneTor;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.ZOProg;
using Excel = Microsoft.Office.Interop.Excel;
namespace OrderPathTest {
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// 所有问题实例
        /// </summary>
        OrderSelection[] problems;
        /// <summary>
        /// 当前要评测的问题
        /// </summary>
        OrderSelection problem;
        /// <summary>
        /// 一个解解工厂
        /// </summary>
        BoolVectorSolutionFactory<OrderSelection, VecSolution<BoolVector, bool>> factory;

        /// <summary>
        /// Created once when the window loads and shown in lbAlgs, so every run reuses these same
        /// algorithm instances rather than fresh ones.
        /// </summary>
        EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>[]  algs;//算法对象

        /// <summary>
        /// Rebuilt on every Run click from the list box selection; its length fixes how many tests
        /// are queued and the capacity of testData.
        /// </summary>
        EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>[]  cAlgs;//当前选中的算法

        /// <summary>
        /// Results of the last run, one entry per tested algorithm; null before the first run and
        /// after a clear.
        /// </summary>
        List<AlgTestData<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>> testData;

        /// <summary>
        /// The problems array is filled before InitializeComponent, so it is ready by the time
        /// Window_Loaded copies it into the combo box.
        /// </summary>
        public MainWindow() {
            //初始化问题
            problems = new OrderSelection[]{
                OPLib.P12O25,
                OPLib.P24O25,
                OPLib.P24O50,
                OPLib.P36O25,
                OPLib.P36O50,
                OPLib.P48O50,
                OPLib.P128O100,
                OPLib.P80O100
            };

            InitializeComponent();

            // Handlers are attached only after InitializeComponent, because the named controls
            // exist only from that point on.
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            rbMaxIters.Checked += new RoutedEventHandler(rbMaxIters_Checked);
            rbMaxIters.Unchecked += new RoutedEventHandler(rbMaxIters_Unchecked);
            chkProg.Checked += new RoutedEventHandler(chkProg_Checked);
            chkProg.Unchecked += new RoutedEventHandler(chkProg_Unchecked);
            btnRun.Click += new RoutedEventHandler(btnRun_Click);
            btnClear.Click += new RoutedEventHandler(btnClear_Click);
        }

        //载入解问题
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            //显示问题
            foreach (OrderSelection p in problems)
                cmbProblems.Items.Add(p);
            // The handler is attached before SelectedIndex is set to 0, so it fires at once and
            // problem is non-null before any run can start.
            cmbProblems.SelectionChanged += new SelectionChangedEventHandler(cmbProblems_SelectionChanged);
            //选择第一个问题
            cmbProblems.SelectedIndex = 0;

            //初始化一些工况
            algs = new EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>[] {
                 new ZO_GAL<OrderSelection, VecSolution<BoolVector, bool>>(),
                 new ZO_BBOLAlg<OrderSelection, VecSolution<BoolVector, bool>>(),
                 new ZO_WWOLAlg<OrderSelection, VecSolution<BoolVector, bool>>(),
                 new ZO_NWWOLAlg<OrderSelection, VecSolution<BoolVector, bool>>(),
                 new ZO_DELAlg<OrderSelection, VecSolution<BoolVector, bool>>(),
                 new ZO_EBOLAlg<OrderSelection, VecSolution<BoolVector, bool>>(),  
                 new ZO_PSOLAlg<OrderSelection, VecSolution<BoolVector, bool>>(),  
            };

            //将所有算法加载到列表
            for (int i = 0; i < algs.Length; i++) {
                this.lbAlgs.Items.Add(algs[i]);
            }
            // Every algorithm starts out selected, so pressing Run right after loading tests all
            // of them.
            lbAlgs.SelectAll();
            lbAlgs.Focus();
        }

        //改变当前问题
        void cmbProblems_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // This is the only place problem is assigned; a run uses whichever instance is
            // selected at the moment its queued test executes.
            this.problem = (OrderSelection)cmbProblems.SelectedItem;
        }

        private void btnAlgSel_Click(object sender, RoutedEventArgs e) {
        }

        //采用最大迭代次数评价
        void rbMaxIters_Checked(object sender, RoutedEventArgs e) {
            // Only the limit box that matches the chosen criterion can be edited; btnRun_Click
            // reads that same box.
            this.tbMaxIters.IsEnabled = true;
            this.tbMaxNfes.IsEnabled = false;
        }

        //采用NFE评价
        void rbMaxIters_Unchecked(object sender, RoutedEventArgs e) {
            this.tbMaxIters.IsEnabled = false;
            this.tbMaxNfes.IsEnabled = true;
        }

        //设置“每隔多少计算性能”
        void chkProg_Checked(object sender, RoutedEventArgs e) {
            // Only when this box is checked is tbIntvs parsed; otherwise interval stays 0.
            this.tbIntvs.IsEnabled = true;
        }

        void chkProg_Unchecked(object sender, RoutedEventArgs e) {
            this.tbIntvs.IsEnabled = false;
        }

        //单击“运行”
        void btnRun_Click(object sender, RoutedEventArgs e) {
            // SelectedIndex is -1 only when nothing is selected in the list.
            if (this.lbAlgs.SelectedIndex == -1) {
                MessageBox.Show("请选择至少一个算法");
                return;
            }

            // Empty or non-numeric text in a box that is read stops the run with a message.
            //循环次数
            int runs;
            // read collects every parse result with &=, so a single bad box fails the whole check
            // after all the boxes have been tried.
            bool read = int.TryParse(this.tbRuns.Text, out runs);
            int upper;
            if (rbMaxIters.IsChecked == true)   //最大迭代次数
                read &= int.TryParse(this.tbMaxIters.Text, out upper);
            else                              //最大评价次数
                read &= int.TryParse(this.tbMaxNfes.Text, out upper);

            //采样间隔,如果<=0表示不采样
            int interval = 0;  //单间隔x次计算
            // When the box is unchecked, interval keeps 0, the no-sampling value.
            if (chkProg.IsChecked == true) read &= int.TryParse(this.tbIntvs.Text, out interval);
            if (!read) {
                MessageBox.Show("请输入整数");
                return;
            }
            // upper / interval is the number of samples per run. For example, upper 10000 and
            // interval 10 give 1000, which is above 670, so the user is asked to confirm.
            if (interval > 0 && upper / interval > 670) {
                if (MessageBoxResult.Cancel == MessageBox.Show("详细数据列数超过670,是否继续?", "提示", MessageBoxButton.OKCancel))
                    return;
            }

            //构造一个解工厂
            factory = new BoolVectorSolutionFactory<OrderSelection, VecSolution<BoolVector, bool>>(this.problem, 0);

            //获取选中的算法
            cAlgs = new EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>[this.lbAlgs.SelectedItems.Count];
            //获取当前选中的算法，并记录测试结果
            testData = new List<AlgTestData<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>>(cAlgs.Length);
            for (int i = 0; i < cAlgs.Length; i++)
                cAlgs[i] = (EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>)this.lbAlgs.SelectedItems[i];

            //异步
            for (int k = 0; k < cAlgs.Length; k++) {
                // A fresh local is declared on each pass so that each lambda captures its own
                // algorithm and not the shared loop index.
                EAlg<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool> alg = cAlgs[k];    //算法临时变量，供线程调用

                // The thread only posts the work back to the UI dispatcher. The test itself runs
                // on the UI thread, and tests run one after another in the order the threads post
                // them.
                Thread thread = new Thread(() => {
                    // rbMaxNfes is read when the queued call executes, not when Run was clicked.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        //对当前算法进行测试
                        this.testData.Add(AlgTestData<OrderSelection, VecSolution<BoolVector, bool>, BoolVector, bool>.
                            Get(alg, this.problem, factory, runs, upper, interval,rbMaxNfes.IsChecked==true));
                        //测试完后, 显示结果
                        ar_Completed(this, EventArgs.Empty);
                    }));
                });

                thread.Start();
            }
        }

        //测试完毕后显示结果
        void ar_Completed(object sender, EventArgs e) {
            // Shows only the last entry, so it depends on each test adding exactly one item before
            // it is called.
            tbResult.AppendText(testData[testData.Count - 1].ToString());
        }

        //清空当前结果
        void btnClear_Click(object sender, RoutedEventArgs e) {
            tbResult.Clear();
            // A clear empties testData; a test still queued adds to the emptied list.
            this.testData?.Clear();
        }

        //导出结果
        private void btnExport_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog dialog = new SaveFileDialog() { Filter = "Text (*.txt)|*.txt" };
            if (dialog.ShowDialog() == true)
                File.WriteAllText(dialog.FileName, tbResult.Text);
        }

        //导出详细数据
        private void btnExportData_Click(object sender, RoutedEventArgs e) {
            // Nothing has been run since the start or the last clear.
            if (testData == null || testData.Count == 0)
                return;
            SaveFileDialog dialog = new SaveFileDialog() { Filter = "Excel (*.xlsx)|*.xlsx" };
            if (dialog.ShowDialog() != true)
                return;

            Excel.Application excelApp = null;
            Excel.Workbook workBook = null;
            try {
                excelApp = new Excel.Application();
                excelApp.Visible = false;
                // Setting this before Workbooks.Add makes the new workbook contain exactly one
                // sheet per result.
                excelApp.SheetsInNewWorkbook = testData.Count;
                workBook = excelApp.Workbooks.Add(Type.Missing);
                // Excel sheet indexes start at 1, so result i is written to sheet i + 1.
                for (int i = 0; i < testData.Count; i++)
                    testData[i].WriteExcel((Excel.Worksheet)workBook.Sheets[i + 1]);
                // The workbook is saved and closed and Excel is quit inside the try block. The
                // finally block releases both COM objects even if writing or saving throws.
                workBook.SaveAs(dialog.FileName);
                workBook.Close();
                excelApp.Quit();
            }
            finally {
                EvoAlgUtility.ReleaseCOM(workBook);
                EvoAlgUtility.ReleaseCOM(excelApp);
            }
        }
    }
}
